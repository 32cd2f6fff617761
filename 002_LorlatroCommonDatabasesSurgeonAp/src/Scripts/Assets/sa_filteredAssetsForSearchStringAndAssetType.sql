-- The assets of one asset type group of an offline search (see sa_filteredAssetTypesForSearchString),
-- read into 001 Models/AssetItem (Repository.GetKeywordSearchAssetGroupsAsync), with the view type's
-- filters, ordered and paged as the caller asks.
SELECT V.*
FROM Assets A
JOIN AssetItemRows V ON V.id = A.Id
WHERE EXISTS (SELECT 1 FROM AssetTypeAssets ATA WHERE ATA.AssetId = A.Id AND ATA.AssetTypeId = :AssetTypeId)
  AND (A.Title LIKE :SearchString OR A.fixedtitle LIKE :SearchString
       OR A.Content LIKE :SearchString OR A.LiteratureNumber LIKE :SearchString)
  AND (NOT EXISTS (SELECT 1 FROM localefilters LF WHERE LF.viewtype = :ViewType)
       OR A.LocaleId IN (SELECT LF.localeid FROM localefilters LF WHERE LF.viewtype = :ViewType))
  AND (NOT EXISTS (SELECT 1 FROM AssetTypeFilters ATF WHERE ATF.viewtype = :ViewType)
       OR :AssetTypeId IN (SELECT ATF.assettypeid FROM AssetTypeFilters ATF WHERE ATF.viewtype = :ViewType))
  AND (NOT EXISTS (SELECT 1 FROM TaxaFilters TF WHERE TF.viewtype = :ViewType)
       OR EXISTS (SELECT 1 FROM AssetClassifications AC JOIN TaxaFilters TF ON TF.viewtype = :ViewType
                  WHERE AC.AssetId = A.Id
                    AND (AC.TaxonId = TF.taxaid
                         OR AC.TaxonId IN (SELECT CL.Descendant FROM Closures CL WHERE CL.Ancestor = TF.taxaid))))
ORDER BY :OrderBy :A-D
LIMIT :LimitEnd OFFSET :LimitBegin;
