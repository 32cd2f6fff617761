-- Support.db: the recent searches whose query starts with the typed text (Sql.cs makes the
-- prefix pattern; an empty text matches all), newest first, at most the given limit. Read into
-- 001 Models/RecentSearch.
SELECT _ID, SUGGEST_COLUMN_TEXT_1, SUGGEST_COLUMN_TEXT_2, SUGGEST_COLUMN_QUERY, SUGGEST_COLUMN_DATE
FROM recentsearches
WHERE SUGGEST_COLUMN_QUERY LIKE :query
ORDER BY _ID DESC
LIMIT :limit;
