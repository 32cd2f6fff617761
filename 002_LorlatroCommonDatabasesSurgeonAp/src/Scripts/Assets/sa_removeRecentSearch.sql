-- Support.db: removes the stored searches with the same query text (trimmed, as stored; any
-- letter case), so a repeated search moves to the top instead of appearing twice.
DELETE FROM recentsearches WHERE SUGGEST_COLUMN_QUERY = TRIM(:searchquery) COLLATE NOCASE;
