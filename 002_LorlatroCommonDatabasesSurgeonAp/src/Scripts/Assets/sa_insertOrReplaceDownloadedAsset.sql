-- AKDownloadedAssets.db: records an asset saved or cached on the device, or changes its status
-- (DownloadRepository.AddAsync). A row with the same id is replaced.
INSERT OR REPLACE INTO downloadedassets (id, hash, filesize, downloadstatus, datedownloaded, localurl)
VALUES (:Id, :Hash, :FileSize, :DownloadStatus, :DateDownloaded, :LocalUrl);
