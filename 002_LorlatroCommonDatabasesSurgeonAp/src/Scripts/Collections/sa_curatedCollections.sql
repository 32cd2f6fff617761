-- The curated collections, read into 001 Models/Collection (Repository.GetCuratedCollectionsAsync,
-- library view), ordered and paged as the caller asks (highest weight, then latest edit, first by
-- default). itemcount counts the collection's assets that are in the Assets table.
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
WHERE c.curated = 1
ORDER BY :OrderBy
LIMIT :LimitEnd OFFSET :LimitBegin;
