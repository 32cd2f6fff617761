-- One page of the offline search results: the assets whose title, fixed title, description or
-- literature number contain the search text, read into 001 Models/AssetItem
-- (Repository.KeywordSearchAssetsAsync), with the view type's filters, newest revision first.
SELECT V.*
FROM Assets A
JOIN AssetItemRows V ON V.id = A.Id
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
