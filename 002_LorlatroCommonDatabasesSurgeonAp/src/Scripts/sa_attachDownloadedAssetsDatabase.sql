-- Attaches the downloaded-assets database to the current connection under the alias the
-- queries use (AKDownloadedAssets.downloadedassets). Sql.AttachDownloadedAssetsDatabase puts the
-- quoted full path of AKDownloadedAssets.db in place of the quoted placeholder below.
-- (No placeholder text appears in these comments: Sql.cs replaces every occurrence.)
ATTACH DATABASE '%@' AS AKDownloadedAssets;
