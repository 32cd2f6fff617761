-- Unchecks every filter of every kind (asset type, locale, taxon) for a view type.
-- Three statements: run it with ISQLite.ExecuteNonQuery, which runs them all (sqlite-net's
-- Execute runs only the first).
DELETE FROM AssetTypeFilters WHERE viewtype = :ViewType;
DELETE FROM localefilters WHERE viewtype = :ViewType;
DELETE FROM TaxaFilters WHERE viewtype = :ViewType;
