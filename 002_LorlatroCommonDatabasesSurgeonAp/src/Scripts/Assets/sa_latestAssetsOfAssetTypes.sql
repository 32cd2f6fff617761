-- The newest assets of any of the given asset types (Discover: latest videos, the types listed in
-- the settings plist), read into 001 Models/AssetItem (Repository.GetLatestVideosAsync): assets in
-- the device locale or the default locale, each once, ordered and limited as the caller asks.
-- An empty type list matches nothing.
SELECT V.*
FROM Assets A
JOIN AssetItemRows V ON V.id = A.Id
WHERE EXISTS (SELECT 1 FROM AssetTypeAssets ATA WHERE ATA.AssetId = A.Id AND ATA.AssetTypeId IN (:AssetTypeIds))
  AND A.LocaleId IN (:DeviceLocaleId, :DefaultLocaleId)
ORDER BY :OrderBy :A-D
LIMIT :LimitEnd OFFSET :LimitBegin;
