-- Unchecks every taxon filter of a view type, i.e. "All" specialties
-- (Repository.ClearTaxaFiltersAsync).
DELETE FROM TaxaFilters WHERE viewtype = :ViewType;
