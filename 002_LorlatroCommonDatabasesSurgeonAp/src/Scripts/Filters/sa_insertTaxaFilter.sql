-- Checks one taxon (specialty) filter for a view type (Repository.SetTaxaFilterOnAsync, which
-- counts the change). OR REPLACE makes an already checked filter count as one change too.
INSERT OR REPLACE INTO TaxaFilters (taxaid, viewtype) VALUES (:TaxaId, :ViewType);
