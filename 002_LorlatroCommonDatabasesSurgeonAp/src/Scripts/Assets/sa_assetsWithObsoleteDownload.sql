-- The saved assets whose file is out of date, read into 001 Models/AssetItem
-- (Repository.GetObsoleteAssetDownloadsAsync, after a content build): the download's hash differs
-- from the asset's current hash, or the download is marked Obsolete (4). Uses the attached
-- downloads database as sa_downloadedAssets does.
SELECT V.*
FROM downloadedassets DA
JOIN Assets A ON A.Id = DA.id
JOIN AssetItemRows V ON V.id = A.Id
WHERE DA.hash IS NOT A.Hash
   OR DA.downloadstatus = 4;
