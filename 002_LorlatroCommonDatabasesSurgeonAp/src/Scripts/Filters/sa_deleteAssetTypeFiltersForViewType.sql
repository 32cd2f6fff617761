-- Unchecks every asset type filter of a view type, i.e. "All" asset types
-- (Repository.ClearAssetTypeFiltersAsync).
DELETE FROM AssetTypeFilters WHERE viewtype = :ViewType;
