-- The curated collections whose title or description contain the search text, with the view
-- type's filters as in sa_filteredCuratedCollections, read into 001 Models/Collection
-- (Repository.GetCuratedCollectionsAsync, search view). Ordered and paged as the caller asks.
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
  AND (c.title LIKE :SearchString OR c.content LIKE :SearchString)
  AND (NOT EXISTS (SELECT 1 FROM AssetTypeFilters ATF WHERE ATF.viewtype = :ViewType)
       OR EXISTS (SELECT 1 FROM AssetTypeFilters ATF
                  WHERE ATF.viewtype = :ViewType AND ATF.assettypeid = 'SURGEON_APP_COLLECTIONS'))
  AND (NOT EXISTS (SELECT 1 FROM TaxaFilters TF WHERE TF.viewtype = :ViewType)
       OR EXISTS (SELECT 1 FROM collectiontaxa CT JOIN TaxaFilters TF ON TF.viewtype = :ViewType
                  WHERE CT.collectionid = c.id
                    AND (CT.taxaid = TF.taxaid
                         OR CT.taxaid IN (SELECT CL.Descendant FROM Closures CL WHERE CL.Ancestor = TF.taxaid))))
ORDER BY :OrderBy
LIMIT :LimitEnd OFFSET :LimitBegin;
