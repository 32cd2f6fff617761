-- Puts the filters of a view type back to the content build's default: no asset type or taxon
-- filter, and only the "en" locale checked (as Repository.ClearFilters does, less the device
-- locale, which SQL does not know).
-- Several statements: run it with ISQLite.ExecuteNonQuery, which runs them all (sqlite-net's
-- Execute runs only the first).
DELETE FROM AssetTypeFilters WHERE viewtype = :ViewType;
DELETE FROM TaxaFilters WHERE viewtype = :ViewType;
DELETE FROM localefilters WHERE viewtype = :ViewType;
INSERT OR REPLACE INTO localefilters (localeid, viewtype) VALUES ('en', :ViewType);
