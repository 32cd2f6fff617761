-- The asset type groups of a taxon, read into 001 Models/AssetGroup (Repository.AssetsForTaxaAsync,
-- GetAssetGroupsAsync2, GetAssetsForTaxaAsync): one row per asset type that has assets classified
-- under the taxon or one of its descendants (Closures), count being the number of such assets.
-- The view type's filters apply (a kind of filter without rows for the view type filters nothing):
-- asset locale, the group's asset type, and the taxa checked (or their descendants).
-- Groups are listed in asset type order; they are not paged.
SELECT AT.Id AS id,
       AT.Title AS title,
       AT.parent AS parent,
       AT.SortOrder AS sortorder,
       COUNT(DISTINCT A.Id) AS count
FROM AssetTypes AT
JOIN AssetTypeAssets ATA ON ATA.AssetTypeId = AT.Id
JOIN Assets A ON A.Id = ATA.AssetId
WHERE (:TaxaId = 'lorlatro'
       OR A.Id IN (SELECT AC.AssetId FROM AssetClassifications AC
                   WHERE AC.TaxonId = :TaxaId
                      OR AC.TaxonId IN (SELECT CL.Descendant FROM Closures CL WHERE CL.Ancestor = :TaxaId)))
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
