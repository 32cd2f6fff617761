/*
 * Declares asset queries together with the filter state they run under, and every member is
 * asynchronous. Filters are switched on, switched off or cleared per ViewType for three kinds:
 * asset type, locale and taxa. The query side covers single assets and collections by id, counts,
 * grouped listings by taxa or asset type, feature and what's-new lists, downloaded and obsolete
 * assets, taxonomy browsing and keyword search. Most listing calls take a ViewType, the same key
 * the filter methods use, plus a row count or a per-group count.
 */
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lorlatro.Common.Interfaces
{
    public interface IReadOnlyAssetRepository
    {
        /// <summary>
        /// ClearFilters also takes a device locale, unlike the per-kind Clear methods below, and
        /// returns a plain Task rather than a Task&lt;bool&gt;.
        /// </summary>
        Task ClearFilters(ViewType viewType, string deviceLocale);

        Task<AssetListFilters> GetAssetListFiltersAsync(ViewType viewType, FilterType filterType);

        Task<bool> SetAssetTypeFilterOffAsync(AssetTypeFilter assetTypeFilter, ViewType viewType);
        Task<bool> SetAssetTypeFilterOnAsync(AssetTypeFilter assetTypeFilter, ViewType viewType);
        Task<bool> ClearAssetTypeFiltersAsync(ViewType viewType);

        Task<bool> SetLocaleFilterOffAsync(LocaleFilter localeFilter, ViewType viewType);
        Task<bool> SetLocaleFilterOnAsync(LocaleFilter localeFilter, ViewType viewType);
        Task<bool> ClearLocaleFiltersAsync(ViewType viewType);

        Task<bool> SetTaxaFilterOffAsync(TaxaFilter filter, ViewType viewType);
        Task<bool> SetTaxaFilterOnAsync(TaxaFilter filter, ViewType viewType);
        Task<bool> ClearTaxaFiltersAsync(ViewType viewType);

        /// <summary>
        /// There are two single-asset lookups: this one takes a base64 id string, and the next
        /// takes a plain id.
        /// </summary>
        Task<AssetItem> GetAssetByBase64IdAsync(string base64Id);
        Task<AssetItem> GetAssetByIdAsync(string id);
        Task<IList<AssetItem>> GetCollectionAssetsAsync(string collectionId);
        Task<int> GetAssetCountForIdAsync(string id);
        Task<int> GetCollectionCountForIdAsync(string id);
        /// <summary>
        /// Feature counts are keyed by an int id, while asset and collection counts use string ids.
        /// </summary>
        Task<int> GetFeatureCountForIdAsync(int id);

        Task<IList<AssetGroup>> AssetsForTaxaAsync(Taxa taxa, AssetType assetType, ViewType viewType, int countPerGroup);
        Task<IList<AssetGroup>> GetAssetGroupsAsync2(string taxaId, AssetType assetType, ViewType viewType, int countPerGroup);
        Task<IList<AssetGroup>> GetAssetsForTaxaAsync(string taxaId, ViewType viewType, int countPerGroup);
        /// <summary>
        /// The two GetViewAllAssetGroupsAsync overloads differ only in taking one AssetType or an
        /// array of asset type id strings.
        /// </summary>
        Task<IList<AssetGroup>> GetViewAllAssetGroupsAsync(AssetType assetType, ViewType viewType, int countPerGroup, bool filtered);
        Task<IList<AssetGroup>> GetViewAllAssetGroupsAsync(string[] assetTypeIds, ViewType viewType, int countPerGroup, bool filtered);
        Task<IList<AssetGroup>> GetAllAssetByFileTypeAsync(string assetType, ViewType viewType, int countPerGroup);

        Task<IList<Feature>> GetWhatsNewAsync(int rows, ViewType viewType);
        Task<IList<Feature>> GetFeaturesAsync(ViewType viewType, int featureType, int rows);
        Task<IList<FeatureGroup>> GetViewAllFeaturesAsync(AssetType assetType, ViewType viewType, System.DateTime date, int featureType, int rows);

        /// <summary>
        /// downloadStatus defaults to null, so callers may leave out the status list.
        /// </summary>
        Task<IList<AssetItem>> GetDownloadedAssetsAsync(int count, List<DownloadStatus> downloadStatus = null);

        Task<IList<AssetItem>> GetReleatedAssetsAsync(string assetId, string deviceLocale, int rows, ViewType viewType);
        Task<IList<FeatureGroup>> GetAllWhatsNewAsync(AssetType assetType, ViewType viewType, int rows, bool filter);

        Task<IList<AssetItem>> GetLatestVideosAsync(int rows, string deviceLocale, string[] assetTypeIds);
        Task<IList<AssetItem>> GetLatestTechniqueGuidesAsync(int rows, string deviceLocale);
        Task<IList<AssetItem>> GetLatestPatientEducationAnimationAsync(int rows, string deviceLocale);

        /// <summary>
        /// Taxonomy lookups chain by their signatures: specialties take no input, taxon groups take
        /// a Taxa, and Taxa take both a Taxa and a TaxonGroup.
        /// </summary>
        Task<IList<Taxa>> GetSpecialtiesAsync();
        Task<IList<TaxonGroup>> GetTaxonGroupsAsync(Taxa taxa);
        Task<IList<Taxa>> GetTaxasAsync(Taxa taxa, TaxonGroup taxonGroup);

        /// <summary>
        /// Only the calls taking ApiClientParameters and AssetListFilters return a
        /// PagableListAsyncResponse wrapper; the other keyword calls return plain lists or a count.
        /// </summary>
        Task<PagableListAsyncResponse<IList<RecentSearch>>> SuggestiveKeywordSearchAsync(ApiClientParameters parameters, string keywords, int page, int perPage, AssetListFilters assetListFilters);
        /// <summary>
        /// Both ViewType-based keyword searches use "en" as deviceLocale when the caller omits it.
        /// </summary>
        Task<IList<AssetGroup>> GetKeywordSearchAssetGroupsAsync(string searchText, AssetType assetType, ViewType viewType, int countPerGroup, string deviceLocale = "en");
        Task<IList<AssetItem>> KeywordSearchAssetsAsync(string keywords, int page, int perPage, ViewType viewType, string deviceLocale = "en");
        Task<PagableListAsyncResponse<IList<AssetItem>>> KeywordSearchAssetsAsync(ApiClientParameters parameters, string keywords, int page, int perPage, AssetListFilters assetListFilters);
        Task<int> KeywordSearchAssetsCountAsync(string keywords, ViewType viewType);

        Task<IList<AssetItem>> GetObsoleteAssetDownloadsAsync();

        Task<Collection> GetCollectionByIdAsync(string id);
        Task<IList<Collection>> GetCuratedCollectionsAsync(AssetType assetType, ViewType viewType, Taxa taxa, string searchString, int count, bool filtered);
        Task<int> GetCuratedCollectionsCountAsync();
    }
}
