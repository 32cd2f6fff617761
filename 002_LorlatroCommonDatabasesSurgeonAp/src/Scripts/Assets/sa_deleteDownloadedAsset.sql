-- AKDownloadedAssets.db: forgets a saved or cached asset (DownloadRepository.RemoveAsync).
DELETE FROM downloadedassets WHERE id = :Id;
