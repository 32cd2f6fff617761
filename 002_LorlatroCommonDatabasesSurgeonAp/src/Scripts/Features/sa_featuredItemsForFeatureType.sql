-- The features of one feature type (1 What's New, 2 What surgeons are talking about, 3 ... searching
-- for, 4 SOS research, ...), read into 001 Models/Feature (Repository.GetFeaturesAsync,
-- GetWhatsNewAsync, GetViewAllFeaturesAsync), with the title, images, description, file details
-- and presenter of the asset or collection they show. Asset and collection features whose item is
-- not in the content are left out. Ordered and paged as the caller asks (newest first by default).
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
WHERE F.FeatureTypeId = :FeatureTypeId
  AND (F.Type IS NOT 'asset' OR A.Id IS NOT NULL)
  AND (F.Type IS NOT 'collection' OR C.id IS NOT NULL)
ORDER BY :OrderBy
LIMIT :LimitEnd OFFSET :LimitBegin;
