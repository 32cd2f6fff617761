-- Unchecks one locale filter for a view type (Repository.SetLocaleFilterOffAsync).
DELETE FROM localefilters WHERE localeid = :LocaleId AND viewtype = :ViewType;
