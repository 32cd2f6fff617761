-- The newest assets of one asset type (Discover: technique guides SUT, patient education
-- animations PEA), read into 001 Models/AssetItem (Repository.GetLatestTechniqueGuidesAsync,
-- GetLatestPatientEducationAnimationAsync): assets in the device locale or the default locale,
-- ordered and limited as the caller asks (10 newest revisions by default).
SELECT V.*
FROM Assets A
JOIN AssetItemRows V ON V.id = A.Id
WHERE EXISTS (SELECT 1 FROM AssetTypeAssets ATA WHERE ATA.AssetId = A.Id AND ATA.AssetTypeId = :AssetTypeId)
  AND A.LocaleId IN (:DeviceLocaleId, :DefaultLocaleId)
ORDER BY :OrderBy :A-D
LIMIT :LimitEnd OFFSET :LimitBegin;
