-- The groups of the given asset types (a quick link's types) without filters, read into 001
-- Models/AssetGroup (Repository.GetViewAllAssetGroupsAsync(string[], ..., filtered = false)).
SELECT AT.Id AS id,
       AT.Title AS title,
       AT.parent AS parent,
       AT.SortOrder AS sortorder,
       COUNT(DISTINCT A.Id) AS count
FROM AssetTypes AT
JOIN AssetTypeAssets ATA ON ATA.AssetTypeId = AT.Id
JOIN Assets A ON A.Id = ATA.AssetId
WHERE AT.Id IN (:AssetTypeIds)
GROUP BY AT.Id
ORDER BY AT.SortOrder, AT.Title COLLATE NOCASE;
