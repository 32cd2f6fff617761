-- The assets of a collection in the collection's order, read into 001 Models/AssetItem
-- (Repository.GetCollectionAssetsAsync). Assets missing from the Assets table are left out.
SELECT V.*
FROM collectionassets CA
JOIN Assets A ON A.Id = CA.assetid
JOIN AssetItemRows V ON V.id = A.Id
WHERE CA.collectionid = :collectionid
ORDER BY CA.rowid;
