-- Unchecks one asset type filter for a view type (Repository.SetAssetTypeFilterOffAsync).
DELETE FROM AssetTypeFilters WHERE assettypeid = :AssetType AND viewtype = :ViewType;
