-- The saved assets whose file is out of date, read into 001 Models/AssetItem
-- (Repository.GetObsoleteAssetDownloadsAsync, after a content build): the download's hash differs
-- from the asset's current hash, or the download is marked Obsolete (4). Uses the attached
-- downloads database as sa_downloadedAssets does.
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
WHERE DA.hash IS NOT A.Hash
   OR DA.downloadstatus = 4;
