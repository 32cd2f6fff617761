-- The taxon groups (procedure, product family, ...) that have taxa under a specialty, read into
-- 001 Models/TaxonGroup (Repository.GetTaxonGroupsAsync). A taxon is under the specialty when
-- Closures has the pair (specialty, taxon); under the "All" specialty (lorlatro) every taxon is.
SELECT TG.id AS id,
       TG.label AS label
FROM TaxonGroups TG
WHERE TG.id IN (SELECT T.taxongroupid FROM Taxa T
                WHERE T.id <> :TaxaId
                  AND (:TaxaId = 'lorlatro'
                       OR T.id IN (SELECT CL.Descendant FROM Closures CL WHERE CL.Ancestor = :TaxaId)))
ORDER BY TG.label COLLATE NOCASE;
