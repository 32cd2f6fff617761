-- The asset type groups of the assets whose title, fixed title, description or literature number
-- contain the search text (offline search), read into 001 Models/AssetGroup
-- (Repository.GetKeywordSearchAssetGroupsAsync), with the view type's filters applied as in
-- sa_filteredAssetTypesForTaxa.
SELECT AT.Id AS id,
       AT.Title AS title,
       AT.parent AS parent,
       AT.SortOrder AS sortorder,
       COUNT(DISTINCT A.Id) AS count
FROM AssetTypes AT
JOIN AssetTypeAssets ATA ON ATA.AssetTypeId = AT.Id
JOIN Assets A ON A.Id = ATA.AssetId
WHERE (A.Title LIKE :SearchString OR A.fixedtitle LIKE :SearchString
       OR A.Content LIKE :SearchString OR A.LiteratureNumber LIKE :SearchString)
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
