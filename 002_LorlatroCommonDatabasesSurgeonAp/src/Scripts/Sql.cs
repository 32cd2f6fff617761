/*
 * Produces SQL statement text for the app's local databases. Each public method either loads a
 * .sql script embedded in this assembly or uses an inline string, then replaces named tokens such
 * as :ViewType or :OrderBy with caller values. Nothing here opens a connection or runs a query;
 * callers execute the returned string. Tokens are filled through a few helpers that differ only in
 * how the value is written: as an escaped quoted literal, inside % wildcards, trimmed, or as raw
 * SQL text. Each helper is a plain String.Replace, so the nesting of the calls decides which token
 * is filled first.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Lorlatro.Common.Databases.SurgeonApp.Scripts
{
    /// <summary>
    /// The only state is the resource-name prefix fields below, and nothing is cached. Every call
    /// reads its script from the assembly again, so each returned string depends only on the
    /// embedded resource and the arguments.
    /// </summary>
    public static class Sql
    {
        /// <summary>
        /// AttachDownloadedAssetsDatabase appends this name straight to the caller's path and puts
        /// the quoted result in place of the token '%@', quotes included. The path must therefore
        /// end with its own separator: "/data/" gives '/data/AKDownloadedAssets.db'.
        /// </summary>
        private static string DownloadDatabaseName = "AKDownloadedAssets.db";
        /// <summary>
        /// ReadScript appends the file name to this prefix, so "drop_database.sql" is looked up as
        /// Lorlatro.Common.Databases.SurgeonApp.Scripts.drop_database.sql.
        /// </summary>
        private static string ResourceBasePath = "Lorlatro.Common.Databases.SurgeonApp.Scripts.";
        /// <summary>
        /// Per-folder prefixes used by ReadFilterScript, ReadAssetsScript, ReadCollectionScript and
        /// ReadFeatureScript. A script is found only when its resource name is exactly prefix plus
        /// file name, including letter case.
        /// </summary>
        private static string FilterResourceBasePath = "Lorlatro.Common.Databases.SurgeonApp.Scripts.Filters.";
        private static string AssetsResourceBasePath = "Lorlatro.Common.Databases.SurgeonApp.Scripts.Assets.";
        private static string CollectionResourceBasePath = "Lorlatro.Common.Databases.SurgeonApp.Scripts.Collections.";
        private static string FeatureResourceBasePath = "Lorlatro.Common.Databases.SurgeonApp.Scripts.Features.";

        /// <summary>
        /// If no resource has the given name, GetManifestResourceStream returns null and the
        /// StreamReader constructor throws ArgumentNullException. A misspelled file name therefore
        /// fails at call time instead of producing an empty query. The stream and the reader are
        /// both disposed once the text has been read.
        /// </summary>
        static string ReadScript(string fileName)
        {
            using (var stream = typeof(Sql).GetTypeInfo().Assembly.GetManifestResourceStream($"{ResourceBasePath}{fileName}"))
            using (var reader = new System.IO.StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal: O'Neil
        /// becomes O''Neil. A null value stays null, and the callers' string interpolation writes
        /// it as nothing, which gives the empty literal ''.
        /// </summary>
        static string escapeLiteral(string value)
        {
            return value?.Replace("'", "''");
        }
        /// <summary>
        /// Like replaceValueInQuery, but surrounding whitespace is trimmed before escaping and
        /// quoting, so "  knee " is written as 'knee'. A null value yields ''.
        /// </summary>
        static string replaceAndTrimValueInQuery(string query, string oldValue, string newValue)
        {
            return query.Replace(oldValue, $"'{escapeLiteral(newValue?.Trim())}'");
        }
        /// <summary>
        /// Fills every occurrence of oldValue with newValue as a quoted, escaped SQL literal.
        /// String.Replace matches ordinally and by substring, so tokens are case-sensitive (:Id and
        /// :id differ). A token that is the start of a longer token would also change the longer
        /// one.
        /// </summary>
        static string replaceValueInQuery(string query, string oldValue, string newValue)
        {
            return query.Replace(oldValue, $"'{escapeLiteral(newValue)}'");
        }
        /// <summary>
        /// Integer overload. The number is still wrapped in quotes, so viewType 2 is written as
        /// '2', whereas replaceConstantInQuery writes 2.
        /// </summary>
        static string replaceValueInQuery(string query, string oldValue, int newValue)
        {
            return query.Replace(oldValue, $"'{newValue}'");
        }
        /// <summary>
        /// Writes the escaped value between % signs inside a single literal, so knee becomes
        /// '%knee%'. Only single quotes are escaped; any % or _ in the value is kept as typed.
        /// </summary>
        static string replaceWildcardValueInQuery(string query, string oldValue, string newValue)
        {
            return query.Replace(oldValue, $"'%{escapeLiteral(newValue)}%'");
        }
        /// <summary>
        /// Same as replaceWildcardValueInQuery but with a % only at the end, so kne becomes 'kne%'.
        /// </summary>
        static string replaceStartingWildcardValueInQuery(string query, string oldValue, string newValue)
        {
            return query.Replace(oldValue, $"'{escapeLiteral(newValue)}%'");
        }
        /// <summary>
        /// Inserts the value as raw SQL text, with no quotes and no escaping. It is used for sort
        /// columns, sort directions, paging numbers and status lists, so the caller must pass text
        /// that is already valid SQL at that spot, such as A.revisiondate or DESC. A null value
        /// removes the token.
        /// </summary>
        static string replaceConstantInQuery(string query, string oldValue, string newValue)
        {
            return query.Replace(oldValue, $"{newValue}");
        }
        /// <summary>
        /// The numeric overloads write plain digits, for example 2147483647 for Int32.MaxValue.
        /// </summary>
        static string replaceConstantInQuery(string query, string oldValue, int newValue)
        {
            return query.Replace(oldValue, $"{newValue}");
        }
        static string replaceConstantInQuery(string query, string oldValue, long newValue)
        {
            return query.Replace(oldValue, $"{newValue}");
        }

        ///--
        ///-- AKDownloadedAssetsDatabase
        ///--
        public static string AttachDownloadedAssetsDatabase(string path) => replaceValueInQuery(ReadScript("sa_attachDownloadedAssetsDatabase.sql"), "'%@'", path + DownloadDatabaseName);
        /// <summary>
        /// The Create* properties return their scripts without any substitution. Each property read
        /// loads the resource again, so keep the string if it is needed more than once.
        /// </summary>
        public static string CreateAssetDatabase { get { return ReadScript("sa_createAssetsDatabase.sql"); } }
        public static string CreateDownloadDatabase { get { return ReadScript("create_akDownloadedAssetsDatabase.sql"); } }
        public static string CreateSupportDatabase { get { return ReadScript("create_supportDatabase.sql"); } }
        public static string CreateFavoritesDatabase { get { return ReadScript("create_LorlatroAppFavoritesDatabase.sql"); } }
        /// <summary>
        /// databaseName goes into the script's :databaseType token as a quoted literal, so
        /// favorites becomes 'favorites'.
        /// </summary>
        public static string DropDatabaseScript(string databaseName) => replaceValueInQuery(
            ReadScript("drop_database.sql"), ":databaseType", databaseName);
        /// <summary>
        /// Gives public access to any root-level script by file name, with no token substitution. A
        /// wrong name throws, as described for ReadScript.
        /// </summary>
        public static string Read(string fileName) { return ReadScript(fileName); }

        /// <summary>
        /// Same loading and the same null-stream failure as ReadScript, but under the Filters
        /// prefix.
        /// </summary>
        private static string ReadFilterScript(string fileName)
        {
            using (var stream = typeof(Sql).GetTypeInfo().Assembly.GetManifestResourceStream($"{FilterResourceBasePath}{fileName}"))
            using (var reader = new System.IO.StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
        /// <summary>
        /// The filter methods quote every argument, including viewType, so viewType 1 is written as
        /// '1'.
        /// </summary>
        public static string sa_assetTypeFilters(int viewType) => replaceValueInQuery(ReadFilterScript("sa_assetTypeFilters.sql"), ":ViewType", viewType);
        public static string sa_deleteFiltersForViewType(int viewType) => replaceValueInQuery(ReadFilterScript("sa_deleteFiltersForViewType.sql"), ":ViewType", viewType);
        /// <summary>
        /// Two nested replacements: the inner call fills :AssetType first, then the outer call
        /// fills :ViewType in the already changed text. The locale and taxa insert and delete
        /// methods follow the same pattern.
        /// </summary>
        public static string sa_insertAssetTypeFilter(string assetTypeId, int viewType) => replaceValueInQuery(replaceValueInQuery(
            ReadFilterScript("sa_insertAssetTypeFilter.sql"), ":AssetType", assetTypeId), ":ViewType", viewType);
        public static string sa_deleteAssetTypeFilter(string assetTypeId, int viewType) => replaceValueInQuery(replaceValueInQuery(
            ReadFilterScript("sa_deleteAssetTypeFilter.sql"), ":AssetType", assetTypeId), ":ViewType", viewType);
        public static string sa_deleteAssetTypeFiltersForViewType(int viewType) => replaceValueInQuery(ReadFilterScript("sa_deleteAssetTypeFiltersForViewType.sql"), ":ViewType", viewType);
        public static string sa_insertLocaleFilter(string localeId, int viewType) => replaceValueInQuery(replaceValueInQuery(
            ReadFilterScript("sa_insertLocaleFilter.sql"), ":LocaleId", localeId), ":ViewType", viewType);
        public static string sa_deleteLocaleFilter(string localeId, int viewType) => replaceValueInQuery(replaceValueInQuery(
            ReadFilterScript("sa_deleteLocaleFilter.sql"), ":LocaleId", localeId), ":ViewType", viewType);
        public static string sa_deleteLocaleFiltersForViewType(int viewType) => replaceValueInQuery(ReadFilterScript("sa_deleteLocaleFiltersForViewType.sql"), ":ViewType", viewType);
        public static string sa_insertTaxaFilter(string taxaId, int viewType) => replaceValueInQuery(replaceValueInQuery(
            ReadFilterScript("sa_insertTaxaFilter.sql"), ":TaxaId", taxaId), ":ViewType", viewType);
        public static string sa_deleteTaxaFilter(string taxaId, int viewType) => replaceValueInQuery(replaceValueInQuery(
            ReadFilterScript("sa_deleteTaxaFilter.sql"), ":TaxaId", taxaId), ":ViewType", viewType);
        public static string sa_deleteTaxaFiltersForViewType(int viewType) => replaceValueInQuery(ReadFilterScript("sa_deleteTaxaFiltersForViewType.sql"), ":ViewType", viewType);
        public static string sa_localeFilters(int viewType) => replaceValueInQuery(ReadFilterScript("sa_localeFilters.sql"), ":ViewType", viewType);
        public static string sa_resetFilters(int viewType) => ReadFilterScript("sa_resetFilters.sql");
        public static string sa_resetFiltersForViewType(int viewType) => replaceValueInQuery(ReadFilterScript("sa_resetFiltersForViewType.sql"), ":ViewType", viewType);
        public static string sa_taxaFilters(int viewType) => replaceValueInQuery(ReadFilterScript("sa_taxaFilters.sql"), ":ViewType", viewType);

        /// <summary>
        /// Loads scripts from the Assets prefix. Several collection and feature queries further
        /// down also use this reader, so their scripts must be in the Assets folder even though
        /// other collection and feature scripts come from their own folders.
        /// </summary>
        private static string ReadAssetsScript(string fileName)
        {
            using (var stream = typeof(Sql).GetTypeInfo().Assembly.GetManifestResourceStream($"{AssetsResourceBasePath}{fileName}"))
            using (var reader = new System.IO.StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
        public static string sa_assetForBase64Id(string basesixtyfourid) => replaceValueInQuery(ReadAssetsScript("sa_assetForBase64Id.sql"), ":Basesixtyfourid", basesixtyfourid);
        /// <summary>
        /// This script's token is lowercase :id, while sa_assetCountForId fills :Id. Because
        /// matching is case-sensitive, each method's token must match its own script exactly.
        /// </summary>
        public static string sa_assetForId(string id) => replaceValueInQuery(ReadAssetsScript("sa_assetForId.sql"), ":id", id);
        public static string sa_assetCountForId(string id) => replaceValueInQuery(ReadAssetsScript("sa_assetCountForId.sql"), ":Id", id);
        /// <summary>
        /// collectionId is quoted into :collectionid, also lowercase.
        /// </summary>
        public static string sa_collectionAssets(string collectionId) => replaceValueInQuery(ReadAssetsScript("sa_collectionAssets.sql"), ":collectionid", collectionId);
        /// <summary>
        /// Read the nested calls from the inside out. :AssetId, :DeviceLocaleId, :LimitEnd (filled
        /// from rows) and :ViewType are written as quoted literals first. :LimitBegin, :OrderBy and
        /// :A-D then go in as raw SQL, defaulting to 0, A.revisiondate and DESC.
        /// </summary>
        public static string sa_relatedAssets(string assetId, string deviceLocaleId, int rows, int viewType, int limitEnd = int.MaxValue, int limitBegin = 0, string orderyBy = "A.revisiondate", string acc_desc = "DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceValueInQuery(
                replaceValueInQuery(replaceValueInQuery(replaceValueInQuery(
                    ReadAssetsScript("sa_relatedAssets.sql"), ":AssetId", assetId), ":DeviceLocaleId", deviceLocaleId), ":LimitEnd", rows), ":ViewType", viewType), 
                    ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy), ":A-D", acc_desc);
        }
        /// <summary>
        /// Worked example with taxaId "t1", viewType 2 and all defaults: :TaxaId becomes 't1',
        /// :ViewType becomes '2', :LimitBegin becomes 0, :LimitEnd becomes 2147483647, :OrderBy
        /// becomes A.revisiondate and :A-D becomes DESC.
        /// </summary>
        public static string sa_filteredAssetTypesForTaxa(string taxaId, int viewType, int limitBegin = 0, int limitEnd = Int32.MaxValue, string orderyBy = "A.revisiondate", string acc_desc = "DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                replaceValueInQuery(replaceValueInQuery(
                ReadAssetsScript("sa_filteredAssetTypesForTaxa.sql"), ":TaxaId", taxaId), ":ViewType", viewType), ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy), ":A-D", acc_desc);
        }
        /// <summary>
        /// Here limitBegin comes before limitEnd, while several other methods take limitEnd first.
        /// Positional callers must follow each signature, or the two values swap without any error.
        /// </summary>
        public static string sa_filteredAssetsForTaxaAndAssetType(string taxaId, string assetTypeId, int viewType, int limitBegin = 0, int limitEnd = Int32.MaxValue, string orderyBy = "A.revisiondate", string acc_desc = "DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                replaceValueInQuery(replaceValueInQuery(replaceValueInQuery(
                ReadAssetsScript("sa_filteredAssetsForTaxaAndAssetType.sql"), ":TaxaId", taxaId), ":AssetTypeId", assetTypeId), ":ViewType", viewType), 
                ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy), ":A-D", acc_desc);
        }
        /// <summary>
        /// Fills :AssetTypeId and :ViewType as quoted literals, then the paging and ordering tokens
        /// as raw SQL.
        /// </summary>
        public static string sa_filteredAssetsForAllAndAssetType(string assetTypeId, int viewType, int limitBegin = 0, int limitEnd = Int32.MaxValue, string orderyBy = "A.revisiondate", string acc_desc = "DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                replaceValueInQuery(
                    replaceValueInQuery(ReadAssetsScript("sa_filteredAssetsForAllAndAssetType.sql"), ":AssetTypeId", assetTypeId), ":ViewType", viewType), 
                    ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), 
                    ":OrderBy", orderyBy), ":A-D", acc_desc);
        }
        /// <summary>
        /// Reads the same script as the overload above and additionally fills :AssetItemGroupId,
        /// which is replaced first. The two overloads are told apart by the extra leading string
        /// argument.
        /// </summary>
        public static string sa_filteredAssetsForAllAndAssetType(string assetItemGroupId, string assetTypeId, int viewType, int limitBegin = 0, int limitEnd = Int32.MaxValue, string orderyBy = "A.revisiondate", string acc_desc = "DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                replaceValueInQuery(replaceValueInQuery(
                    replaceValueInQuery(ReadAssetsScript("sa_filteredAssetsForAllAndAssetType.sql"), ":AssetItemGroupId", assetItemGroupId), ":AssetTypeId", assetTypeId), ":ViewType", viewType), 
                    ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy), ":A-D", acc_desc);
        }
        /// <summary>
        /// searchString is written as '%text%' with single quotes doubled. limitEnd comes before
        /// limitBegin in this parameter list, and this method fills no :OrderBy or :A-D.
        /// </summary>
        public static string sa_filteredAssetsForSearchString(int viewType, string searchString, int limitEnd = Int32.MaxValue, int limitBegin = 0)
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceWildcardValueInQuery(
                replaceValueInQuery(ReadAssetsScript("sa_filteredAssetsForSearchString.sql"), ":ViewType", viewType), 
                ":SearchString", searchString), ":LimitBegin", limitBegin), ":LimitEnd", limitEnd);
        }
        /// <summary>
        /// Count counterpart without paging: only :ViewType and the wildcard :SearchString are
        /// filled.
        /// </summary>
        public static string sa_filteredAssetsCountForSearchString(int viewType, string searchString)
        {
            return replaceWildcardValueInQuery(replaceValueInQuery(ReadAssetsScript("sa_filteredAssetsCountForSearchString.sql"), ":ViewType", viewType), ":SearchString", searchString);
        }
        public static string sa_filteredAssetTypesForSearchString(int viewType, string searchString)
        {
            return replaceWildcardValueInQuery(replaceValueInQuery(ReadAssetsScript("sa_filteredAssetTypesForSearchString.sql"), ":ViewType", viewType), ":SearchString", searchString);
        }
        /// <summary>
        /// Quoted values are filled first (:AssetTypeId, :ViewType, then :SearchString as
        /// '%text%'), then the raw paging and ordering tokens. For example, searchString knee gives
        /// '%knee%'.
        /// </summary>
        public static string sa_filteredAssetsForSearchStringAndAssetType(string assetTypeId, string searchString, int viewType, int limitEnd = Int32.MaxValue, int limitBegin = 0, string orderyBy = "A.revisiondate", string acc_desc = "DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                replaceWildcardValueInQuery(replaceValueInQuery(replaceValueInQuery(
                    ReadAssetsScript("sa_filteredAssetsForSearchStringAndAssetType.sql"), ":AssetTypeId", assetTypeId), ":ViewType", viewType), 
                    ":SearchString", searchString), ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy), ":A-D", acc_desc);
        }
        public static string sa_titleForAssetType(string assetTypeId) => replaceValueInQuery(ReadAssetsScript("sa_titleForAssetType.sql"), ":AssetTypeId", assetTypeId);
        public static string sa_filteredAssetTypesForAll(int viewType, int limitEnd = Int32.MaxValue, int limitBegin = 0, string orderyBy = "A.revisiondate", string acc_desc = "DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                replaceValueInQuery(ReadAssetsScript("sa_filteredAssetTypesForAll.sql"), ":ViewType", viewType), 
                ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy), ":A-D", acc_desc);
        }
        /// <summary>
        /// Same tokens and defaults as sa_filteredAssetTypesForAll, read from a different script.
        /// </summary>
        public static string sa_assetTypesForAll(int viewType, int limitEnd = Int32.MaxValue, int limitBegin = 0, string orderyBy = "A.revisiondate", string acc_desc = "DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                replaceValueInQuery(ReadAssetsScript("sa_assetTypesForAll.sql"), ":ViewType", viewType), 
                ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy), ":A-D", acc_desc);
        }
        /// <summary>
        /// The id list is spliced in with a plain Replace because joinStringsForInQuery already
        /// quotes and escapes each element: ["a", "b"] becomes 'a', 'b'. An empty array, or one
        /// whose first element is null, removes :AssetTypeIds from the text.
        /// </summary>
        public static string sa_filteredAssetTypesForAssetTypeIds(string[] assetTypeIds, int viewType) => replaceValueInQuery(ReadAssetsScript("sa_filteredAssetTypesForAssetTypeIds.sql")
            .Replace(":AssetTypeIds", joinStringsForInQuery(assetTypeIds)), ":ViewType", viewType);
        public static string sa_assetTypesForAssetTypeIds(string[] assetTypeIds, int viewType) => replaceValueInQuery(ReadAssetsScript("sa_assetTypesForAssetTypeIds.sql")
            .Replace(":AssetTypeIds", joinStringsForInQuery(assetTypeIds)), ":ViewType", viewType);
        /// <summary>
        /// fileTypeId fills :FileType and deviceLocale fills :DeviceLocale as quoted literals,
        /// before the raw paging and ordering tokens.
        /// </summary>
        public static string sa_latestAssetsOfFileType(string fileTypeId, string deviceLocale, int limitEnd = Int32.MaxValue, int limitBegin = 0, string orderyBy = "A.revisiondate", string acc_desc = "DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                replaceValueInQuery(replaceValueInQuery(ReadAssetsScript("sa_latestAssetsOfFileType.sql"), ":FileType", fileTypeId), ":DeviceLocale", deviceLocale), 
                ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy), ":A-D", acc_desc);
        }
        public static string sa_filteredAssetTypesForFileType(string fileType, int viewType, int limitEnd = Int32.MaxValue, int limitBegin = 0, string orderyBy = "A.revisiondate", string acc_desc = "DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                replaceValueInQuery(replaceValueInQuery(ReadAssetsScript("sa_filteredAssetTypesForFileType.sql"), ":FileType", fileType), ":ViewType", viewType),  
                ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy), ":A-D", acc_desc);
        }
        /// <summary>
        /// Three quoted filters (:AssetTypeId, :FileTypeId, :ViewType) come first, then paging and
        /// ordering. limitBegin precedes limitEnd in this signature.
        /// </summary>
        public static string sa_filteredAssetsWithAssetTypeAndFileType(string assetTypeId, string fileTypeId, int viewType, int limitBegin = 0, int limitEnd = Int32.MaxValue, string orderyBy = "A.revisiondate", string acc_desc = "DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                replaceValueInQuery(replaceValueInQuery(replaceValueInQuery(
                ReadAssetsScript("sa_filteredAssetsWithAssetTypeAndFileType.sql"), ":AssetTypeId", assetTypeId), ":FileTypeId", fileTypeId), ":ViewType", viewType), 
                ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy), ":A-D", acc_desc);
        }
        public static string sa_assetsForAllAndAssetType(string assetTypeId, int viewType, int limitBegin = 0, int limitEnd = Int32.MaxValue, string orderyBy = "A.revisiondate", string acc_desc = "DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                replaceValueInQuery(replaceValueInQuery(
                ReadAssetsScript("sa_assetsForAllAndAssetType.sql"), ":AssetTypeId", assetTypeId), ":ViewType", viewType), 
                ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy), ":A-D", acc_desc);
        }
        /// <summary>
        /// The taxonId parameter fills the :TaxaId token. limitEnd precedes limitBegin in this
        /// signature.
        /// </summary>
        public static string sa_filteredAssetsForTaxa(string taxonId, int viewType, int limitEnd = Int32.MaxValue, int limitBegin = 0, string orderyBy = "A.revisiondate", string acc_desc = "DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                replaceValueInQuery(replaceValueInQuery(ReadAssetsScript("sa_filteredAssetsForTaxa.sql"), ":TaxaId", taxonId), ":ViewType", viewType), 
                ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy), ":A-D", acc_desc);
        }

        /// <summary>
        /// databasePath is quoted into :Path, and any apostrophe in the path is doubled so the
        /// literal stays intact.
        /// </summary>
        public static string sa_copyFilters(string databasePath) => replaceValueInQuery(
            ReadAssetsScript("sa_copyFilters.sql"), ":Path", databasePath);

        /// <summary>
        /// Fills :Path and :Database_Alias, both as quoted literals.
        /// </summary>
        public static string sa_attachDatabase(string databasePath, string databaseAlias)
            => replaceValueInQuery(replaceValueInQuery(ReadAssetsScript("sa_attachDatabase.sql"), ":Path", databasePath), ":Database_Alias", databaseAlias);

        public static string sa_detachDatabase(string databaseAlias)
            => replaceValueInQuery(ReadAssetsScript("sa_detachDatabase.sql"), ":Database_Alias", databaseAlias);

        /// <summary>
        /// Uses the same script as sa_attachDatabase with a default alias.
        /// sa_detachDownloadedAssetsDatabase must be given the same alias to detach it.
        /// </summary>
        public static string sa_attachDownloadedAssetsDatabase(string databasePath, string databaseAlias = "AKDownloadedAssets")
            => replaceValueInQuery(replaceValueInQuery(ReadAssetsScript("sa_attachDatabase.sql"), ":Path", databasePath), ":Database_Alias", databaseAlias);

        public static string sa_detachDownloadedAssetsDatabase(string databaseAlias = "AKDownloadedAssets")
            => replaceValueInQuery(ReadAssetsScript("sa_detachDatabase.sql"), ":Database_Alias", databaseAlias);

        ///Downloaded assets
        public static string sa_downloadedAssets(string downloadStatus = "1,3,4", int limitEnd = int.MaxValue, int limitBegin = 0, string orderyBy = "DA.datedownloaded", string acc_desc = "DESC")
        {
            // downloadStatus is inserted raw, so the default "1,3,4" stays a comma-separated list
            // of numbers. limitEnd precedes limitBegin, and the ordering defaults to
            // DA.datedownloaded DESC.
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                ReadAssetsScript("sa_downloadedAssets.sql"), ":DownloadStatus", downloadStatus), ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy), ":A-D", acc_desc);
        }
        /// <summary>
        /// fileSize is formatted with the en-US culture so the decimal separator is always a
        /// period: 1536.5 is written 1536.5 even where the current culture would give 1536,5.
        /// fileSize and DownloadStatus go in unquoted, while :Id, :Hash, :DateDownloaded and
        /// :LocalUrl are quoted. The innermost call fills :Id and the outermost fills :LocalUrl.
        /// </summary>
        public static string sa_insertOrReplaceDownloadedAsset(
            string id,
            string hash,
            double fileSize,
            string dateDownloaded,
            int DownloadStatus,
            string localUrl)
            => replaceValueInQuery(
                replaceConstantInQuery(
                    replaceValueInQuery(
                        replaceConstantInQuery(
                            replaceValueInQuery(
                                replaceValueInQuery(
                                    ReadAssetsScript("sa_insertOrReplaceDownloadedAsset.sql")
                                    , ":Id", id)
                                , ":Hash", hash)
                            , ":FileSize", fileSize.ToString(new System.Globalization.CultureInfo("en-US")))
                        , ":DateDownloaded", dateDownloaded)
                    , ":DownloadStatus", DownloadStatus)
                , ":LocalUrl", localUrl)
        ;
        public static string sa_deleteDownloadedAsset(string id) => replaceValueInQuery(ReadAssetsScript("sa_deleteDownloadedAsset.sql"), ":Id", id);
        /// <summary>
        /// Built from an inline string rather than a resource, with all three values inserted as
        /// raw SQL text. With the defaults it yields SELECT * FROM downloadedassets WHERE
        /// downloadstatus IN (1,3,4) ORDER BY datedownloaded ASC.
        /// </summary>
        public static string ak_downloadedAssets(string downloadStatus = "1,3,4", string orderyBy = "datedownloaded", string acc_desc = "ASC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                "SELECT * FROM downloadedassets WHERE downloadstatus IN (:DownloadStatus) ORDER BY :OrderBy :A-D", ":DownloadStatus", downloadStatus), ":OrderBy", orderyBy), ":A-D", acc_desc);
        }

        public static string sa_specialties() => ReadAssetsScript("sa_specialties.sql");

        public static string sa_taxonGroupsForTaxa(string taxaId) => replaceValueInQuery(ReadAssetsScript("sa_taxonGroupsForTaxa.sql"), ":TaxaId", taxaId);
        /// <summary>
        /// taxaId fills :TaxaId and taxonGroupId fills :TaxonGroupId, both quoted.
        /// </summary>
        public static string sa_taxasForTeamAndTaxonGroup(string taxaId, string taxonGroupId) => replaceValueInQuery(replaceValueInQuery(
            ReadAssetsScript("sa_taxasForTeamAndTaxonGroup.sql")
            , ":TaxaId", taxaId), ":TaxonGroupId", taxonGroupId);

        /// <summary>
        /// Unlike most paging methods, limitEnd defaults to 10 here. deviceLocaleId and
        /// defaultLocaleId (default "en") are both quoted into the script, along with the asset
        /// type.
        /// </summary>
        public static string sa_latestAssetsOfAssetType(string assetTypeId, string deviceLocaleId, int limitEnd = 10, int limitBegin = 0, string defaultLocaleId = "en", string orderyBy = "A.revisiondate", string acc_desc = "DESC")
        {
            // Only the exact lowercase "vid" is rewritten, becoming "VID". "Vid" or "VID" pass
            // through unchanged, and any other id keeps its case.
            if(assetTypeId == "vid")
            {
                assetTypeId = assetTypeId.ToUpper();
            }

            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                replaceValueInQuery(replaceValueInQuery(
                    replaceValueInQuery(ReadAssetsScript("sa_latestAssetsOfAssetType.sql")
                    , ":AssetTypeId", assetTypeId), ":DefaultLocaleId", defaultLocaleId), ":DeviceLocaleId", deviceLocaleId), ":LimitBegin", limitBegin), 
                    ":LimitEnd", limitEnd), ":OrderBy", orderyBy), ":A-D", acc_desc);
        }
        /// <summary>
        /// Array form of the method above: the ids are joined by joinStringsForInQuery before the
        /// locale tokens are filled. An empty array removes the :AssetTypeIds token.
        /// </summary>
        public static string sa_latestAssetsOfAssetTypes(string[] assetTypeIds, string deviceLocaleId, int limitEnd = 10, int limitBegin = 0, string defaultLocaleId = "en", string orderyBy = "A.revisiondate", string acc_desc = "DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                replaceValueInQuery(replaceValueInQuery(ReadAssetsScript("sa_latestAssetsOfAssetTypes.sql")
                    .Replace(":AssetTypeIds", joinStringsForInQuery(assetTypeIds)), ":DefaultLocaleId", defaultLocaleId), ":DeviceLocaleId", deviceLocaleId),
                    ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy), ":A-D", acc_desc);
        }

        public static string sa_assetsWithObsoleteDownload() => ReadAssetsScript("sa_assetsWithObsoleteDownload.sql");
        public static string sa_removeAssetTypesFilterOrder() => ReadAssetsScript("sa_removeAssetTypesFilterOrder.sql");
        /// <summary>
        /// filterOrder is written raw (3 stays 3) and is filled before assetTypeId, which is quoted
        /// into :Id.
        /// </summary>
        public static string sa_setAssetTypeFilterOrder(string assetTypeId, int filterOrder) => replaceValueInQuery(
            replaceConstantInQuery(ReadAssetsScript("sa_setAssetTypeFilterOrder.sql"), ":FilterOrder", filterOrder), ":Id", assetTypeId);

        #region RecentSearch
        public static string sa_clearRecentSearch() => ReadAssetsScript("sa_clearRecentSearch.sql");
        public static string sa_removeRecentSearch(string searchquery) => replaceValueInQuery(ReadAssetsScript("sa_removeRecentSearch.sql"), ":searchquery", searchquery);
        /// <summary>
        /// searchquery, text1 and text2 are trimmed before quoting, while searchDate is quoted as
        /// given. For example, " knee pain " is written as 'knee pain'.
        /// </summary>
        public static string sa_insertRecentSearch(string searchquery, string text1, string text2, string searchDate) => replaceValueInQuery(
            replaceAndTrimValueInQuery(replaceAndTrimValueInQuery(replaceAndTrimValueInQuery(
                ReadAssetsScript("sa_insertRecentSearch.sql"), ":searchquery", searchquery)
                , ":text1", text1), ":text2", text2), ":searchDate", searchDate);
        /// <summary>
        /// limit is written as a quoted number, so 20 becomes '20'.
        /// </summary>
        public static string sa_deleteRecentSearch(int limit) => replaceValueInQuery(ReadAssetsScript("sa_deleteRecentSearch.sql"), ":limit", limit);
        public static string sa_deleteRecentSearchById(string id) => replaceValueInQuery(ReadAssetsScript("sa_deleteRecentSearchById.sql"), ":id", id);
        /// <summary>
        /// keywords become a prefix pattern, so kne is written as 'kne%'. :query is filled before
        /// :limit.
        /// </summary>
        public static string sa_recentSearch(string keywords, int limit) => replaceValueInQuery(replaceStartingWildcardValueInQuery(
            ReadAssetsScript("sa_recentSearch.sql"), ":query", keywords), ":limit", limit);
        #endregion

        /// <summary>
        /// Turns an id array into a comma-separated list of escaped, quoted literals: ["a", "b'c"]
        /// gives 'a', 'b''c'. A null array throws at the Length check.
        /// </summary>
        private static string joinStringsForInQuery(string[] strings)
        {
            // Only the first element is tested for null. A null element later in the array is
            // joined as the empty literal ''.
            if (strings.Length != 0 && strings[0] != null)
            {
                return "'" + String.Join("', '", strings.Select(escapeLiteral)) + "'";
            }
            // Returning null makes the caller's String.Replace remove the :AssetTypeIds token
            // entirely.
            return null;
        }

        /// <summary>
        /// Same loading as ReadScript, under the Collections prefix.
        /// </summary>
        private static string ReadCollectionScript(string fileName)
        {
            using (var stream = typeof(Sql).GetTypeInfo().Assembly.GetManifestResourceStream($"{CollectionResourceBasePath}{fileName}"))
            using (var reader = new System.IO.StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public static string Collections() => "SELECT * FROM collections";
        /// <summary>
        /// Sorts by sortorder and breaks ties by title, ignoring letter case.
        /// </summary>
        public static string AssetTypes() => "SELECT * FROM assettypes ORDER BY sortorder, title COLLATE NOCASE";
        /// <summary>
        /// The count and single-collection scripts are read through ReadAssetsScript, so they come
        /// from the Assets folder, not the Collections folder.
        /// </summary>
        public static string sa_collectionCountForId(string id) => replaceValueInQuery(ReadAssetsScript("sa_collectionCountForId.sql"), ":Id", id);
        public static string sa_collectionForId(string id) => replaceValueInQuery(ReadAssetsScript("sa_collectionForId.sql"), ":Id", id);
        /// <summary>
        /// The default ordering already carries its own directions, so there is no :A-D token.
        /// taxaId and viewType are quoted; paging and ordering are raw.
        /// </summary>
        public static string sa_curatedCollectionsForTaxa(string taxaId, int viewType, int limitEnd = Int32.MaxValue, int limitBegin = 0, string orderyBy = "c.weight DESC, c.editdate DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceValueInQuery(
                replaceValueInQuery(ReadCollectionScript("sa_curatedCollectionsForTaxa.sql"), ":TaxaId", taxaId), ":ViewType", viewType), 
                ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy);
        }
        public static string sa_filteredCuratedCollections(int viewType, int limitEnd = Int32.MaxValue, int limitBegin = 0, string orderyBy = "c.weight DESC, c.editdate DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                replaceValueInQuery(ReadCollectionScript("sa_filteredCuratedCollections.sql"), ":ViewType", viewType), 
                ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy);
        }
        /// <summary>
        /// The search string is filled first as '%text%', then :ViewType, then the raw paging and
        /// ordering tokens.
        /// </summary>
        public static string sa_filteredCuratedCollectionsForSearchString(string searchString, int viewType, int limitEnd = Int32.MaxValue, int limitBegin = 0, string orderyBy = "c.weight DESC, c.editdate DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(
                replaceValueInQuery(replaceWildcardValueInQuery(ReadCollectionScript("sa_filteredCuratedCollectionsForSearchString.sql"), ":SearchString", searchString), ":ViewType", viewType), 
                ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy);
        }
        /// <summary>
        /// Returns a fixed clause: rows with a null weight sort after all weighted rows, then by
        /// weight highest first, then by editdate newest first using datetime().
        /// </summary>
        static string CollectionOrderByStatmentForViewType(int viewType)
        {
            return @" ORDER BY CASE WHEN weight IS NULL THEN 1 ELSE 0 END, weight DESC, datetime(editdate) DESC ";
        }
        /// <summary>
        /// No filter values here, only raw :LimitBegin, :LimitEnd and :OrderBy.
        /// </summary>
        public static string sa_curatedCollections(int limitEnd = Int32.MaxValue, int limitBegin = 0, string orderyBy = "c.weight DESC, c.editdate DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(ReadCollectionScript("sa_curatedCollections.sql"), 
                ":LimitBegin", limitBegin), ":LimitEnd", limitEnd), ":OrderBy", orderyBy);
        }
        /// <summary>
        /// Read from the Assets folder through ReadAssetsScript.
        /// </summary>
        public static string sa_curatedCollectionsCount() => ReadAssetsScript("sa_curatedCollectionsCount.sql");

        /// <summary>
        /// Same loading as ReadScript, under the Features prefix.
        /// </summary>
        private static string ReadFeatureScript(string fileName)
        {
            using (var stream = typeof(Sql).GetTypeInfo().Assembly.GetManifestResourceStream($"{FeatureResourceBasePath}{fileName}"))
            using (var reader = new System.IO.StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
        public static string sa_featureMonths() => ReadFeatureScript("sa_featureMonths.sql");
        /// <summary>
        /// viewType and month are both quoted. The month string is otherwise passed through
        /// unchanged, apart from quote doubling.
        /// </summary>
        public static string sa_filteredWhatsNewItemsForMonth(int viewType, string month) => replaceValueInQuery(replaceValueInQuery(ReadFeatureScript("sa_filteredWhatsNewItemsForMonth.sql"), ":ViewType", viewType), ":Month", month);
        /// <summary>
        /// Read from the Assets folder. The integer id is written quoted, so 7 becomes '7'.
        /// </summary>
        public static string sa_featureCountForId(int id) => replaceValueInQuery(ReadAssetsScript("sa_featureCountForId.sql"), ":Id", id);
        /// <summary>
        /// From the innermost call out: :FeatureTypeId raw, :ViewType quoted, then rows into
        /// :LimitEnd, then :LimitBegin and :OrderBy, all raw. The default ordering F.date DESC
        /// includes its own direction.
        /// </summary>
        public static string sa_featuredItemsForFeatureType(int viewType, int featureTypeId, int rows = Int32.MaxValue, int limitBegin = 0, string orderyBy = "F.date DESC")
        {
            return replaceConstantInQuery(replaceConstantInQuery(replaceConstantInQuery(replaceValueInQuery(replaceConstantInQuery(
                ReadFeatureScript("sa_featuredItemsForFeatureType.sql"),
                    ":FeatureTypeId", featureTypeId), ":ViewType", viewType), ":LimitEnd", rows), ":LimitBegin", limitBegin), ":OrderBy", orderyBy);
        }

    }
}
