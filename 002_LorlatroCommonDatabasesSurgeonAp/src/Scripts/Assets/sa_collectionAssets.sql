-- The assets of a collection in the collection's order, read into 001 Models/AssetItem
-- (Repository.GetCollectionAssetsAsync). Assets missing from the Assets table are left out.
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
FROM collectionassets CA
JOIN Assets A ON A.Id = CA.assetid
LEFT JOIN Presenters P ON P.Id = (SELECT MIN(AP.PresenterId) FROM AssetPresenters AP WHERE AP.AssetId = A.Id)
WHERE CA.collectionid = :collectionid
ORDER BY CA.rowid;
