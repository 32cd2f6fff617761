-- All assets classified under a taxon or one of its descendants, as one list (not grouped), read
-- into 001 Models/AssetItem, with the view type's filters, ordered and paged as the caller asks.
SELECT V.*
FROM Assets A
JOIN AssetItemRows V ON V.id = A.Id
WHERE (:TaxaId = 'lorlatro'
       OR A.Id IN (SELECT AC.AssetId FROM AssetClassifications AC
                   WHERE AC.TaxonId = :TaxaId
                      OR AC.TaxonId IN (SELECT CL.Descendant FROM Closures CL WHERE CL.Ancestor = :TaxaId)))
  AND (NOT EXISTS (SELECT 1 FROM localefilters LF WHERE LF.viewtype = :ViewType)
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
