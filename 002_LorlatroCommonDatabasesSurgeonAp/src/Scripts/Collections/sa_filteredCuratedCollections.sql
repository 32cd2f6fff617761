-- The curated collections that pass the view type's filters, read into 001 Models/Collection
-- (Repository.GetCuratedCollectionsAsync). Collections are the asset type SURGEON_APP_COLLECTIONS:
-- when asset type filters are checked for the view type, collections show only if that type is one
-- of them. When taxa are checked, a collection shows if it is tagged with one of them or one of
-- their descendants. Ordered and paged as the caller asks.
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
