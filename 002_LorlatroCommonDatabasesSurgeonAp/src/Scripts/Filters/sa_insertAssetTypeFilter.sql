-- Checks one asset type filter for a view type (Repository.SetAssetTypeFilterOnAsync, which
-- counts the change). OR REPLACE makes an already checked filter count as one change too.
INSERT OR REPLACE INTO AssetTypeFilters (assettypeid, viewtype) VALUES (:AssetType, :ViewType);
