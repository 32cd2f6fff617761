-- One collection by its id, read into 001 Models/Collection (Repository.GetCollectionByIdAsync).
-- itemcount counts the collection's assets that are in the Assets table, as sa_collectionAssets
-- lists them.
SELECT c.id AS id,
       c.title AS title,
       c.content AS content,
       c.creationdate AS creationdate,
       c.editdate AS editdate,
       c.thumbnail AS thumbnail,
       c.image AS image,
       c.url AS url,
       (SELECT COUNT(*) FROM collectionassets CA JOIN Assets CAA ON CAA.Id = CA.assetid
        WHERE CA.collectionid = c.id) AS itemcount
FROM collections c
WHERE c.id = :Id;
