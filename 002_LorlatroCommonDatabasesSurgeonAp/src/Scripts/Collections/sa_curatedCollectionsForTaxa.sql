-- The curated collections of a taxon, read into 001 Models/Collection
-- (Repository.GetCuratedCollectionsAsync, My Resources): collections tagged with the taxon or one
-- of its descendants (Closures); all of them for the "All" specialty (lorlatro). Ordered and paged
-- as the caller asks.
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
  AND (:TaxaId = 'lorlatro'
       OR c.id IN (SELECT CT.collectionid FROM collectiontaxa CT
                   WHERE CT.taxaid = :TaxaId
                      OR CT.taxaid IN (SELECT CL.Descendant FROM Closures CL WHERE CL.Ancestor = :TaxaId)))
ORDER BY :OrderBy
LIMIT :LimitEnd OFFSET :LimitBegin;
