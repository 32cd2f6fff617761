-- Clears every asset type's filter order before the settings plist's orders are applied
-- (SyncRepository.RemoveAssetTypesFilterOrder, content build): types the plist does not name get
-- no order, and the filter lists (Filters/sa_assetTypeFilters) leave them out.
UPDATE AssetTypes SET filterorder = NULL;
