-- One asset by its Base64 id (the key of search hits and shared links), read into 001
-- Models/AssetItem (Repository.GetAssetByBase64IdAsync); same columns as sa_assetForId.
SELECT V.*
FROM Assets A
JOIN AssetItemRows V ON V.id = A.Id
WHERE A.BaseSixtyFourId = :Basesixtyfourid
LIMIT 1;
