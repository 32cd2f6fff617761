-- Number of curated collections, read into Scalar.Count (Repository.GetCuratedCollectionsCountAsync).
SELECT COUNT(*) AS Count FROM collections WHERE curated = 1;
