-- The asset type filter list of a view type, read into 001 Models/AssetTypeFilter
-- (Repository.AssetTypeFiltersAsync). The list holds the asset types that have a filter order
-- (set at each content build from SyncRepository's defaults and the settings plist, including
-- the SURGEON_APP_COLLECTIONS type), in that order; "on" is 1 for the ones checked for the view
-- type. AssetManager adds the "All" entry itself.
SELECT CASE WHEN F.assettypeid IS NULL THEN 0 ELSE 1 END AS "on",
       T.Id AS id,
       T.Title AS title,
       T.filterorder AS filterorder,
       T.SortOrder AS sortorder
FROM AssetTypes T
LEFT JOIN AssetTypeFilters F ON F.assettypeid = T.Id AND F.viewtype = :ViewType
WHERE T.filterorder IS NOT NULL
ORDER BY T.filterorder, T.SortOrder IS NULL, T.SortOrder, T.Title COLLATE NOCASE;
