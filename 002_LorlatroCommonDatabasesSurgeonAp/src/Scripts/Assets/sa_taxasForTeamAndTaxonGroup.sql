-- The taxa of one taxon group under a specialty (team), read into 001 Models/Taxa
-- (Repository.GetTaxasAsync). Under the "All" specialty (lorlatro) every taxon of the group is
-- listed; otherwise the taxa that Closures puts under the specialty.
SELECT T.id AS id,
       T.taxongroupid AS taxongroupid,
       T.title AS title,
       T.sortorder AS sortorder
FROM Taxa T
WHERE T.taxongroupid = :TaxonGroupId
  AND T.id <> :TaxaId
  AND (:TaxaId = 'lorlatro'
       OR T.id IN (SELECT CL.Descendant FROM Closures CL WHERE CL.Ancestor = :TaxaId))
ORDER BY T.sortorder, T.title COLLATE NOCASE;
