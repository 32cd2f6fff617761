-- Detaches a database attached with sa_attachDatabase (Sql.sa_detachDatabase,
-- sa_detachDownloadedAssetsDatabase); Sql.cs puts the quoted alias in.
DETACH DATABASE :Database_Alias;
