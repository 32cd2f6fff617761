-- Detaches the database attached under the given alias from the current connection.
-- Sql.DropDatabaseScript puts the quoted alias (e.g. 'AKDownloadedAssets') in place of the
-- placeholder below. The file itself is deleted by ISQLite.Drop.
DETACH DATABASE :databaseType;
