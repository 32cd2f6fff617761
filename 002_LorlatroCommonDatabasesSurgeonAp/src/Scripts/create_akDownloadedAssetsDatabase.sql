-- Schema of the downloaded-assets database (AKDownloadedAssets.db). Run once on an empty file by
-- DownloadRepository.CreateDatabaseAsync through ISQLite.ExecuteNonQuery. The content database
-- connection attaches this file under the alias AKDownloadedAssets.
-- One row per asset saved for offline use or cached; id is Assets.Id, so a second save replaces
-- the row (sa_insertOrReplaceDownloadedAsset). downloadstatus is the DownloadStatus enum value:
-- 1 Downloaded, 2 Cached, 3 Errored, 4 Obsolete, 5 Downloading, 6 Caching, 7 Canceled.
-- hash is the asset's hash at download time; a different Assets.Hash marks the file obsolete.
CREATE TABLE IF NOT EXISTS downloadedassets (
    id TEXT PRIMARY KEY NOT NULL,
    hash TEXT,
    filesize REAL,
    downloadstatus INTEGER DEFAULT 1,
    datedownloaded DATETIME,
    localurl TEXT
);
CREATE INDEX IF NOT EXISTS IX_downloadedassets_downloadstatus ON downloadedassets (downloadstatus);
