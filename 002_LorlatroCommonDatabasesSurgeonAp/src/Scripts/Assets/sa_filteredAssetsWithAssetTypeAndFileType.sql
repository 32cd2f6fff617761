-- The assets of one file type in one asset type group (see sa_filteredAssetTypesForFileType),
-- read into 001 Models/AssetItem (Repository.GetAllAssetByFileTypeAsync), with the view type's
-- filters, ordered and paged as the caller asks.
SELECT V.*
FROM Assets A
JOIN AssetItemRows V ON V.id = A.Id
WHERE A.assetfiletypeid = :FileTypeId
  AND EXISTS (SELECT 1 FROM AssetTypeAssets ATA WHERE ATA.AssetId = A.Id AND ATA.AssetTypeId = :AssetTypeId)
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
