-- Attaches another database file to the current connection (Sql.sa_attachDatabase,
-- sa_attachDownloadedAssetsDatabase); Sql.cs puts the quoted file path and the quoted alias in.
ATTACH DATABASE :Path AS :Database_Alias;
