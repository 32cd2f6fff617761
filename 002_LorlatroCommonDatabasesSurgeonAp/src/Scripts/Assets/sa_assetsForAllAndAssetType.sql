-- The assets of one asset type in the whole library without filters, read into 001
-- Models/AssetItem (Repository.GetViewAllAssetGroupsAsync with filtered = false), ordered and
-- paged as the caller asks.
SELECT V.*
FROM Assets A
JOIN AssetItemRows V ON V.id = A.Id
WHERE EXISTS (SELECT 1 FROM AssetTypeAssets ATA WHERE ATA.AssetId = A.Id AND ATA.AssetTypeId = :AssetTypeId)
ORDER BY :OrderBy :A-D
LIMIT :LimitEnd OFFSET :LimitBegin;
