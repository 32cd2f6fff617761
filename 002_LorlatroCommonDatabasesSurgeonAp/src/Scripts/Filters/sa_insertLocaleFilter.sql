-- Checks one locale filter for a view type (Repository.SetLocaleFilterOnAsync, which counts the
-- change). OR REPLACE makes an already checked filter count as one change too.
INSERT OR REPLACE INTO localefilters (localeid, viewtype) VALUES (:LocaleId, :ViewType);
