-- Puts the filters of every view type back to the content build's default: no asset type or
-- taxon filter, and only the "en" locale checked for each view type that has locale filters.
-- Several statements: run it with ISQLite.ExecuteNonQuery, which runs them all (sqlite-net's
-- Execute runs only the first).
DELETE FROM AssetTypeFilters;
DELETE FROM TaxaFilters;
INSERT OR IGNORE INTO localefilters (localeid, viewtype) SELECT DISTINCT 'en', viewtype FROM localefilters;
DELETE FROM localefilters WHERE localeid <> 'en';
