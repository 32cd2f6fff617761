-- The locale filter list of a view type, read into 001 Models/LocaleFilter
-- (Repository.LocaleFiltersAsync): the locales that assets are in, plus any locale checked for the
-- view type (a checked locale missing from Locales is listed under its id, so it can be
-- unchecked). "on" is 1 for the checked ones. AssetManager adds the "All" entry itself.
SELECT CASE WHEN F.localeid IS NULL THEN 0 ELSE 1 END AS "on",
       L.id AS id,
       L.title AS title,
       NULL AS filterorder,
       NULL AS sortorder
FROM (SELECT Id AS id, COALESCE(Label, Id) AS title FROM Locales
      UNION
      SELECT localeid, localeid FROM localefilters
      WHERE localeid NOT IN (SELECT Id FROM Locales)) AS L
LEFT JOIN localefilters F ON F.localeid = L.id AND F.viewtype = :ViewType
WHERE F.localeid IS NOT NULL
   OR EXISTS (SELECT 1 FROM Assets A WHERE A.LocaleId = L.id)
ORDER BY L.title COLLATE NOCASE;
