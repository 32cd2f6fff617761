-- The newest assets of one file type (aud, doc, pdf, ppt, vid, xls) in the device locale, read
-- into 001 Models/AssetItem, ordered and paged as the caller asks.
SELECT V.*
FROM Assets A
JOIN AssetItemRows V ON V.id = A.Id
WHERE A.assetfiletypeid = :FileType
  AND A.LocaleId = :DeviceLocale
ORDER BY :OrderBy :A-D
LIMIT :LimitEnd OFFSET :LimitBegin;
