-- The assets saved on the device with one of the given download statuses (My Resources/Downloads),
-- read into 001 Models/AssetItem (Repository.GetDownloadedAssetsAsync). downloadedassets is the
-- table of AKDownloadedAssets.db, which the content database connection attaches (it is found by
-- name, as the content database has no table of that name). Downloads whose asset is no longer in
-- the content are left out. Ordered and paged as the caller asks (latest download first by default).
SELECT V.*
FROM downloadedassets DA
JOIN Assets A ON A.Id = DA.id
JOIN AssetItemRows V ON V.id = A.Id
WHERE DA.downloadstatus IN (:DownloadStatus)
ORDER BY :OrderBy :A-D
LIMIT :LimitEnd OFFSET :LimitBegin;
