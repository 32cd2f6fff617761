-- The specialties (the taxa of taxon group "team") for Browse, read into 001 Models/Taxa
-- (Repository.GetSpecialtiesAsync). The "All" specialty (id lorlatro) is not listed here:
-- AssetManager.GetSpecialtiesAsync puts its own "View all" entry with that id first.
SELECT T.id AS id,
       T.taxongroupid AS taxongroupid,
       T.title AS title,
       T.sortorder AS sortorder
FROM Taxa T
WHERE T.taxongroupid = 'team'
  AND T.id <> 'lorlatro'
ORDER BY T.sortorder, T.title COLLATE NOCASE;
