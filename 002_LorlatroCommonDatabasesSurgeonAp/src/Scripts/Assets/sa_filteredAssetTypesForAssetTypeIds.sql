-- The groups of the given asset types (a quick link's types), read into 001 Models/AssetGroup
-- (Repository.GetViewAllAssetGroupsAsync(string[], ...)): one row per listed asset type that has
-- assets, with the view type's filters applied as in sa_filteredAssetTypesForTaxa.
SELECT AT.Id AS id,
       AT.Title AS title,
       AT.parent AS parent,
       AT.SortOrder AS sortorder,
       COUNT(DISTINCT A.Id) AS count
FROM AssetTypes AT
JOIN AssetTypeAssets ATA ON ATA.AssetTypeId = AT.Id
JOIN Assets A ON A.Id = ATA.AssetId
WHERE AT.Id IN (:AssetTypeIds)
  AND (NOT EXISTS (SELECT 1 FROM localefilters LF WHERE LF.viewtype = :ViewType)
       OR A.LocaleId IN (SELECT LF.localeid FROM localefilters LF WHERE LF.viewtype = :ViewType))
  AND (NOT EXISTS (SELECT 1 FROM AssetTypeFilters ATF WHERE ATF.viewtype = :ViewType)
       OR AT.Id IN (SELECT ATF.assettypeid FROM AssetTypeFilters ATF WHERE ATF.viewtype = :ViewType))
  AND (NOT EXISTS (SELECT 1 FROM TaxaFilters TF WHERE TF.viewtype = :ViewType)
       OR EXISTS (SELECT 1 FROM AssetClassifications AC JOIN TaxaFilters TF ON TF.viewtype = :ViewType
                  WHERE AC.AssetId = A.Id
                    AND (AC.TaxonId = TF.taxaid
                         OR AC.TaxonId IN (SELECT CL.Descendant FROM Closures CL WHERE CL.Ancestor = TF.taxaid))))
GROUP BY AT.Id
ORDER BY AT.SortOrder, AT.Title COLLATE NOCASE;
