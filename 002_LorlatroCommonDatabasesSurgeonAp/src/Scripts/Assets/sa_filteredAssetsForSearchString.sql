-- One page of the offline search results: the assets whose title, fixed title, description or
-- literature number contain the search text, read into 001 Models/AssetItem
-- (Repository.KeywordSearchAssetsAsync), with the view type's filters, newest revision first.
SELECT A.Id AS id,
       A.Title AS title,
       A.fixedtitle AS fixedtitle,
       A.LiteratureNumber AS literaturenumber,
       A.Content AS content,
       A.assetfiletypeid AS assetfiletypeid,
       A.ThumbnailJPG AS thumbnailJPG,
       A.thumbnailPNG AS thumbnailPNG,
       A.downloadUrl AS downloadUrl,
       A.streamUrl AS streamUrl,
       A.url AS url,
       A.RevisionDate AS revisiondate,
       A.Duration AS duration,
       A.FileSize AS filesize,
       A.Hash AS hash,
       P.FirstName AS firstname,
       P.LastName AS lastname,
       P.Suffix AS suffix,
       P.Prefix AS prefix,
       (SELECT group_concat(T.Title, ', ') FROM AssetTypeAssets X JOIN AssetTypes T ON T.Id = X.AssetTypeId
        WHERE X.AssetId = A.Id) AS assettypes
FROM Assets A
LEFT JOIN Presenters P ON P.Id = (SELECT MIN(AP.PresenterId) FROM AssetPresenters AP WHERE AP.AssetId = A.Id)
WHERE (A.Title LIKE :SearchString OR A.fixedtitle LIKE :SearchString
       OR A.Content LIKE :SearchString OR A.LiteratureNumber LIKE :SearchString)
  AND (NOT EXISTS (SELECT 1 FROM localefilters LF WHERE LF.viewtype = :ViewType)
       OR A.LocaleId IN (SELECT LF.localeid FROM localefilters LF WHERE LF.viewtype = :ViewType))
  AND (NOT EXISTS (SELECT 1 FROM AssetTypeFilters ATF WHERE ATF.viewtype = :ViewType)
       OR EXISTS (SELECT 1 FROM AssetTypeAssets X JOIN AssetTypeFilters ATF ON ATF.assettypeid = X.AssetTypeId
                  WHERE X.AssetId = A.Id AND ATF.viewtype = :ViewType))
  AND (NOT EXISTS (SELECT 1 FROM TaxaFilters TF WHERE TF.viewtype = :ViewType)
       OR EXISTS (SELECT 1 FROM AssetClassifications AC JOIN TaxaFilters TF ON TF.viewtype = :ViewType
                  WHERE AC.AssetId = A.Id
                    AND (AC.TaxonId = TF.taxaid
                         OR AC.TaxonId IN (SELECT CL.Descendant FROM Closures CL WHERE CL.Ancestor = TF.taxaid))))
ORDER BY A.RevisionDate DESC, A.Id
LIMIT :LimitEnd OFFSET :LimitBegin;
