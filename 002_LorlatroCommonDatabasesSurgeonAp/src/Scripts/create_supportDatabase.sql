-- Schema of the support database (Support.db): the user's recent searches. Run once on an empty
-- file by SupportRepository.CreateDatabaseAsync through ISQLite.ExecuteNonQuery.
-- Column names are those of 001 Models/RecentSearch.cs. _ID grows with every insert, so the
-- highest _ID is the newest search; SUGGEST_COLUMN_QUERY holds one row per query text.
CREATE TABLE IF NOT EXISTS recentsearches (
    _ID INTEGER PRIMARY KEY AUTOINCREMENT,
    SUGGEST_COLUMN_TEXT_1 TEXT,
    SUGGEST_COLUMN_TEXT_2 TEXT,
    SUGGEST_COLUMN_QUERY TEXT,
    SUGGEST_COLUMN_DATE DATETIME
);
CREATE INDEX IF NOT EXISTS IX_recentsearches_query ON recentsearches (SUGGEST_COLUMN_QUERY);
