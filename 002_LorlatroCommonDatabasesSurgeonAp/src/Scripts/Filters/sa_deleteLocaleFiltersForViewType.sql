-- Unchecks every locale filter of a view type, i.e. "All" locales
-- (Repository.ClearLocaleFiltersAsync).
DELETE FROM localefilters WHERE viewtype = :ViewType;
