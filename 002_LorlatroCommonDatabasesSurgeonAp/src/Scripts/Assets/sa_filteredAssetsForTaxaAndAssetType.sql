-- The assets of one asset type group of a taxon (see sa_filteredAssetTypesForTaxa), read into
-- 001 Models/AssetItem (Repository.AssetsForTaxaAsync, GetAssetGroupsAsync2, GetAssetsForTaxaAsync),
-- with the same filters, ordered and paged as the caller asks (newest revision first by default).
SELECT V.*
FROM Assets A
JOIN AssetItemRows V ON V.id = A.Id
WHERE EXISTS (SELECT 1 FROM AssetTypeAssets ATA WHERE ATA.AssetId = A.Id AND ATA.AssetTypeId = :AssetTypeId)
  AND (:TaxaId = 'lorlatro'
       OR A.Id IN (SELECT AC.AssetId FROM AssetClassifications AC
                   WHERE AC.TaxonId = :TaxaId
                      OR AC.TaxonId IN (SELECT CL.Descendant FROM Closures CL WHERE CL.Ancestor = :TaxaId)))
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
