-- The assets related to an asset (asset detail), read into 001 Models/AssetItem
-- (Repository.GetReleatedAssetsAsync): other assets classified under at least one of the asset's
-- taxa, in the device locale or a locale checked for the view type, with the view type's asset
-- type and taxa filters, ordered as the caller asks and limited to the rows asked for.
SELECT V.*
FROM Assets A
JOIN AssetItemRows V ON V.id = A.Id
WHERE A.Id <> :AssetId
  AND A.Id IN (SELECT AC2.AssetId FROM AssetClassifications AC1
               JOIN AssetClassifications AC2 ON AC2.TaxonId = AC1.TaxonId
               WHERE AC1.AssetId = :AssetId)
  AND (A.LocaleId = :DeviceLocaleId
       OR A.LocaleId IN (SELECT LF.localeid FROM localefilters LF WHERE LF.viewtype = :ViewType))
  AND (NOT EXISTS (SELECT 1 FROM AssetTypeFilters ATF WHERE ATF.viewtype = :ViewType)
       OR EXISTS (SELECT 1 FROM AssetTypeAssets X JOIN AssetTypeFilters ATF ON ATF.assettypeid = X.AssetTypeId
                  WHERE X.AssetId = A.Id AND ATF.viewtype = :ViewType))
  AND (NOT EXISTS (SELECT 1 FROM TaxaFilters TF WHERE TF.viewtype = :ViewType)
       OR EXISTS (SELECT 1 FROM AssetClassifications AC JOIN TaxaFilters TF ON TF.viewtype = :ViewType
                  WHERE AC.AssetId = A.Id
                    AND (AC.TaxonId = TF.taxaid
                         OR AC.TaxonId IN (SELECT CL.Descendant FROM Closures CL WHERE CL.Ancestor = TF.taxaid))))
ORDER BY :OrderBy :A-D
LIMIT :LimitEnd OFFSET :LimitBegin;
