-- Unchecks one taxon (specialty) filter for a view type (Repository.SetTaxaFilterOffAsync).
DELETE FROM TaxaFilters WHERE taxaid = :TaxaId AND viewtype = :ViewType;
