-- Number of collections with the given id (0 or 1), read into Scalar.Count
-- (Repository.GetCollectionCountForIdAsync, before the current feature's collection is fetched).
SELECT COUNT(*) AS Count FROM collections WHERE id = :Id;
