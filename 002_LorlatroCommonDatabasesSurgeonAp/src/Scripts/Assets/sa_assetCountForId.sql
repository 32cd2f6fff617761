-- Number of assets with the given id (0 or 1), read into Scalar.Count
-- (Repository.GetAssetCountForIdAsync, before the current feature's asset is fetched).
SELECT COUNT(*) AS Count FROM Assets WHERE Id = :Id;
