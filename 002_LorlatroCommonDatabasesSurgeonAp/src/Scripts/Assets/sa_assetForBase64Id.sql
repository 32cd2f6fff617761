-- One asset by its Base64 id (the key of search hits and shared links), read into 001
-- Models/AssetItem (Repository.GetAssetByBase64IdAsync); same columns as sa_assetForId.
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
FROM Assets A
LEFT JOIN Presenters P ON P.Id = (SELECT MIN(AP.PresenterId) FROM AssetPresenters AP WHERE AP.AssetId = A.Id)
WHERE A.BaseSixtyFourId = :Basesixtyfourid
LIMIT 1;
