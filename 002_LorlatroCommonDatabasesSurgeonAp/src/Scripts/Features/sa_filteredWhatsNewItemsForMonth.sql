-- The What's New features (feature type 1) of one month (yyyy-MM, from sa_featureMonths), newest
-- first, read into 001 Models/Feature (Repository.GetAllWhatsNewAsync). Features of an asset follow
-- the view type's filters (asset locale, asset types, taxa); a kind of filter without rows for the
-- view type filters nothing. Asset and collection features whose item is not in the content are
-- left out.
SELECT F.Id AS id,
       F.Type AS type,
       F.Date AS date,
       F.FeatureTypeId AS featuretypeid,
       COALESCE(F.Title, A.Title, A.fixedtitle, C.title) AS title,
       F.Assetid AS assetid,
       F.CollectionId AS collectionid,
       F.AssetTypeId AS assettypeid,
       COALESCE(F.Thumbnail, A.ThumbnailJPG, C.thumbnail) AS thumbnail,
       COALESCE(F.Image, A.thumbnailPNG, C.image) AS image,
       COALESCE(A.Content, C.content) AS content,
       A.assetfiletypeid AS filetype,
       A.Duration AS duration,
       A.FileSize AS filesize,
       A.Hash AS hash,
       A.streamUrl AS streamUrl,
       (SELECT COUNT(*) FROM collectionassets CA JOIN Assets CAA ON CAA.Id = CA.assetid
        WHERE CA.collectionid = C.id) AS itemcount,
       NULLIF(TRIM(COALESCE(P.FirstName, '') || ' ' || COALESCE(P.LastName, '') || ' ' || COALESCE(P.Suffix, '')), '') AS presenter,
       (SELECT WT.TaxonId FROM WhatsNewTaxa WT WHERE WT.WhatsNewId = F.Id) AS taxonid,
       COALESCE(FAT.Title, (SELECT group_concat(T.Title, ', ') FROM AssetTypeAssets X JOIN AssetTypes T ON T.Id = X.AssetTypeId
                            WHERE X.AssetId = A.Id)) AS resourceType
FROM WhatsNew F
LEFT JOIN Assets A ON A.Id = F.Assetid
LEFT JOIN collections C ON C.id = F.CollectionId
LEFT JOIN AssetTypes FAT ON FAT.Id = F.AssetTypeId
LEFT JOIN Presenters P ON P.Id = (SELECT MIN(AP.PresenterId) FROM AssetPresenters AP WHERE AP.AssetId = A.Id)
WHERE F.FeatureTypeId = '1'
  AND CASE WHEN typeof(F.Date) = 'integer'
            THEN strftime('%Y-%m', (F.Date - 621355968000000000) / 10000000, 'unixepoch')
            ELSE strftime('%Y-%m', F.Date) END = :Month
  AND (F.Type IS NOT 'asset' OR A.Id IS NOT NULL)
  AND (F.Type IS NOT 'collection' OR C.id IS NOT NULL)
  AND (A.Id IS NULL
       OR ((NOT EXISTS (SELECT 1 FROM localefilters LF WHERE LF.viewtype = :ViewType)
            OR A.LocaleId IN (SELECT LF.localeid FROM localefilters LF WHERE LF.viewtype = :ViewType))
       AND (NOT EXISTS (SELECT 1 FROM AssetTypeFilters ATF WHERE ATF.viewtype = :ViewType)
            OR EXISTS (SELECT 1 FROM AssetTypeAssets X JOIN AssetTypeFilters ATF ON ATF.assettypeid = X.AssetTypeId
                       WHERE X.AssetId = A.Id AND ATF.viewtype = :ViewType))
       AND (NOT EXISTS (SELECT 1 FROM TaxaFilters TF WHERE TF.viewtype = :ViewType)
            OR EXISTS (SELECT 1 FROM AssetClassifications AC JOIN TaxaFilters TF ON TF.viewtype = :ViewType
                       WHERE AC.AssetId = A.Id
                         AND (AC.TaxonId = TF.taxaid
                              OR AC.TaxonId IN (SELECT CL.Descendant FROM Closures CL WHERE CL.Ancestor = TF.taxaid))))))
ORDER BY F.Date DESC, F.Id;
