-- The assets saved on the device with one of the given download statuses (My Resources/Downloads),
-- read into 001 Models/AssetItem (Repository.GetDownloadedAssetsAsync). downloadedassets is the
-- table of AKDownloadedAssets.db, which the content database connection attaches (it is found by
-- name, as the content database has no table of that name). Downloads whose asset is no longer in
-- the content are left out. Ordered and paged as the caller asks (latest download first by default).
SELECT A.Id AS id,
       A.Title AS title,
       A.fixedtitle AS fixedtitle,
       A.LiteratureNumber AS literaturenumber,
       A.Content AS content,
       A.assetfiletypeid AS assetfiletypeid,
       A.ThumbnailJPG AS thumbnailJPG,
       A.thumbnailPNG AS thumbnailPNG,
       A.downloadUrl AS downloadUrl,
       A.streamUrl AS streamUrl,
       A.url AS url,
       A.RevisionDate AS revisiondate,
       A.Duration AS duration,
       A.FileSize AS filesize,
       A.Hash AS hash,
       P.FirstName AS firstname,
       P.LastName AS lastname,
       P.Suffix AS suffix,
       P.Prefix AS prefix,
       (SELECT group_concat(T.Title, ', ') FROM AssetTypeAssets X JOIN AssetTypes T ON T.Id = X.AssetTypeId
        WHERE X.AssetId = A.Id) AS assettypes
FROM downloadedassets DA
JOIN Assets A ON A.Id = DA.id
LEFT JOIN Presenters P ON P.Id = (SELECT MIN(AP.PresenterId) FROM AssetPresenters AP WHERE AP.AssetId = A.Id)
WHERE DA.downloadstatus IN (:DownloadStatus)
ORDER BY :OrderBy :A-D
LIMIT :LimitEnd OFFSET :LimitBegin;
