-- Update of a downloaded-assets database made before version 1.4, whose downloadedassets table
-- has only id, hash, filesize and datedownloaded. DownloadRepository.DownloadedAssets runs it
-- (Sql.Read, ISQLite.ExecuteNonQuery) when a query fails with "no such column: downloadstatus".
-- Rows saved before 1.4 were complete downloads, so they get status 1 (Downloaded).
-- ExecuteNonQuery stops at the first failing statement; downloadstatus comes first because its
-- absence is what triggers this script.
ALTER TABLE downloadedassets ADD COLUMN downloadstatus INTEGER DEFAULT 1;
ALTER TABLE downloadedassets ADD COLUMN localurl TEXT;
