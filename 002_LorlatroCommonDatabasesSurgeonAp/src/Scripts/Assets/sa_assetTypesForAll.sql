-- The asset type groups of the whole library without filters, read into 001 Models/AssetGroup
-- (Repository.GetViewAllAssetGroupsAsync with filtered = false): one row per asset type that has
-- assets, count being their number. Not paged.
SELECT AT.Id AS id,
       AT.Title AS title,
       AT.parent AS parent,
       AT.SortOrder AS sortorder,
       COUNT(DISTINCT A.Id) AS count
FROM AssetTypes AT
JOIN AssetTypeAssets ATA ON ATA.AssetTypeId = AT.Id
JOIN Assets A ON A.Id = ATA.AssetId
GROUP BY AT.Id
ORDER BY AT.SortOrder, AT.Title COLLATE NOCASE;
