-- One asset by its id, read into 001 Models/AssetItem (Repository.GetAssetByIdAsync), with its
-- presenter (the one kept per asset) and the titles of its asset types.
SELECT V.*
FROM Assets A
JOIN AssetItemRows V ON V.id = A.Id
WHERE A.Id = :id;
