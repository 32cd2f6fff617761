-- Sets one asset type's filter order from the settings plist (SyncRepository.SetAssetTypeFilterOrderAsync,
-- content build). Sql.cs puts the order in as a number and the asset type id as a quoted text.
UPDATE AssetTypes SET filterorder = :FilterOrder WHERE Id = :Id;
