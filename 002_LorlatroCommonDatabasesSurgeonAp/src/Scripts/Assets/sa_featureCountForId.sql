-- Number of features with the given id (0 or 1), read into Scalar.Count
-- (Repository.GetFeatureCountForIdAsync, before the current feature is inserted).
SELECT COUNT(*) AS Count FROM WhatsNew WHERE Id = :Id;
