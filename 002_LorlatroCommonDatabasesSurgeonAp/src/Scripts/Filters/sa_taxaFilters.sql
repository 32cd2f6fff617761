-- The taxon (specialty) filter list of a view type, read into 001 Models/TaxaFilter
-- (Repository.TaxaFilterAsync; the checked ids go to the search service as taxonomy_ids).
-- The list holds the specialties, the same taxa as Assets/sa_specialties (taxon group "team"),
-- plus any taxon checked for the view type. "on" is 1 for the checked ones. AssetManager adds
-- the "All" entry itself, so the root "lorlatro" is not listed.
SELECT CASE WHEN F.taxaid IS NULL THEN 0 ELSE 1 END AS "on",
       T.id AS id,
       T.title AS title,
       NULL AS filterorder,
       T.sortorder AS sortorder
FROM Taxa T
LEFT JOIN TaxaFilters F ON F.taxaid = T.id AND F.viewtype = :ViewType
WHERE T.id <> 'lorlatro'
  AND (T.taxongroupid = 'team' OR F.taxaid IS NOT NULL)
ORDER BY T.sortorder IS NULL, T.sortorder, T.title COLLATE NOCASE;
