using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SurgeonApp.Common.Interfaces
{
    /// <summary>
    /// Manages the application's asset items, i.e. videos, images, PDF's, etc 
    /// </summary>
    public interface IAssetManager
    {
        /// <summary>
        /// Resets the stored filter selections for the given view type, so later filtered queries
        /// for that view return unfiltered results.
        /// </summary>
        Task ClearFilters( ViewType viewType );

        /// <summary>
        /// Retrieves the asset items that have been downloaded by the user
        /// </summary>
        /// <param name="count">Optional The maximum number of downloads to retrieve</param>
        /// <returns>List of <see cref="AssetItem"/></returns>
        Task<AsyncResponse<IList<AssetItem>>> GetAllDownloadsAsync(int count = 100);
        /// <summary>
        /// Returns the top-level taxa; their items are the starting points for
        /// GetTaxonGroupSetsAsync.
        /// </summary>
        Task<AsyncResponse<IList<Taxa>>> GetSpecialtiesAsync();
        /// <summary>
        /// Returns the group sets beneath the given taxa, so the taxa passed in should come from
        /// GetSpecialtiesAsync or an earlier level.
        /// </summary>
        Task<AsyncResponse<IList<TaxonGroupSet>>> GetTaxonGroupSetsAsync(Taxa taxa);
        /// <summary>
        /// Narrows to the taxa found under both the given taxa and the given group; both arguments
        /// come from the earlier browse levels.
        /// </summary>
        Task<AsyncResponse<IList<Taxa>>> GetTaxasAsync(Taxa taxa, TaxonGroup taxonGroup);

        /// <summary>
        /// Retrieves the most recent features up to the amount specified by the user
        /// </summary>
        /// <param name="viewType">the current ViewType</param>
        /// <param name="count">the maximum number of records to retrieve</param>
        /// <returns>List of <see cref="Feature"/></returns>
        AsyncResponse<IList<Feature>> GetWhatsNew(int count, ViewType viewType);

        /// <summary>
        /// Retrieves the most recent features up to the amount specified by the user
        /// </summary>
        /// <param name="viewType">the current ViewType</param>
        /// <param name="count">the maximum number of records to retrieve</param>
        /// <returns>List of <see cref="Feature"/></returns>
        Task<AsyncResponse<IList<Feature>>> GetWhatsNewAsync(int count, ViewType viewType);

        /// <summary>
        /// The view type defaults to both flags combined, so related assets are drawn from both
        /// views unless a single view is passed. The count defaults to 10, and deviceLocale uses
        /// the culture format, such as en-US.
        /// </summary>
        Task<AsyncResponse<IList<AssetItem>>> GetRelatedAssetsAsync(string assetId, string deviceLocale, int count = 10, ViewType viewType = ViewType.SurgeonApp | ViewType.PatientEducation);

        /// <summary>
        /// Retrieves the most recent features, grouped by postion, up to the amount specified by the user
        /// </summary>
        /// <param name="viewType">the current ViewType</param>
        /// <param name="count">the maximum number of records to retrieve</param>
        /// <returns>List of <see cref="FeatureGroup"/></returns>
        AsyncResponse<IList<FeatureGroup>> GetAllWhatsNew(int count, ViewType viewType, bool filtered);

        /// <summary>
        /// Retrieves the most recent features then groups the records by postion, up to the amount specified by the 
        /// <paramref name="count"/>. Extends <see cref="GetAllWhatsNew(int, ViewType, bool)"/> by allowing retrieval by asset types
        /// </summary>
        /// <param name="count">the maximum number of records to retrieve</param>
        /// <param name="viewType">the current ViewType</param>
        /// <param name="filtered">true if the results should be filtered by the user's filter preferences, false otherwise</param>
        /// <param name="assettype">asset type to filter results by</param>
        /// <returns>List of <see cref="FeatureGroup"/></returns>
        Task<AsyncResponse<IList<FeatureGroup>>> GetAllWhatsNewAsync(int count, ViewType viewType, bool filtered, AssetType assettype);

        /// <summary>
        /// Retrieves features from Azure
        /// </summary>
        /// <param name="viewType">the current ViewType</param>
        /// <param name="date">the date to retrieve features for</param>
        /// <param name="featureType">the ordinal <see cref="FeatureType"/> value of the feature to retrieve</param>
        /// <param name="count">the maximum number of features to retrieve</param>
        /// <returns>List of <see cref="Feature"/></returns>
        AsyncResponse<IList<Feature>> GetFeatures(ViewType viewType, DateTime date, int featureType, int count);

        /// <summary>
        /// Retrieves features from Azure
        /// </summary>
        /// <param name="viewType">the current ViewType</param>
        /// <param name="date">the date to retrieve features for</param>
        /// <param name="featureType">the ordinal <see cref="FeatureType"/> value of the feature to retrieve</param>
        /// <param name="count">the maximum number of features to retrieve</param>
        /// <returns>List of <see cref="Feature"/></returns>
        Task<AsyncResponse<IList<Feature>>> GetFeaturesAsync(ViewType viewType, DateTime date, int featureType, int count);

        /// <summary>
        /// Retrieves features from Azure grouped by their position
        /// </summary>
        /// <param name="viewType">the current ViewType</param>
        /// <param name="date">the date to retrieve features for</param>
        /// <param name="featureType">the ordinal <see cref="FeatureType"/> value of the feature to retrieve</param>
        /// <param name="count">the maximum number of features to retrieve</param>
        /// <returns>List of <see cref="FeatureGroup"/></returns>
        AsyncResponse<IList<FeatureGroup>> GetAllFeatures(ViewType viewType, DateTime date, int featureType, int count);

        /// <summary>
        /// Retrieves features from Azure grouped by their position
        /// </summary>
        /// <param name="viewType">the current ViewType</param>
        /// <param name="date">the date to retrieve features for</param>
        /// <param name="featureType">the ordinal <see cref="FeatureType"/> value of the feature to retrieve</param>
        /// <param name="count">the maximum number of features to retrieve</param>
        /// <returns>List of <see cref="FeatureGroup"/></returns>
        Task<AsyncResponse<IList<FeatureGroup>>> GetAllFeaturesAsync(ViewType viewType, DateTime date, int featureType, int count);

        /// <summary>
        /// Retrieves asset items, grouped by category, in a synchronous manner.
        /// </summary>
        /// <param name="taxa">the taxa the assets need to belong to for retrieval</param>
        /// <param name="assetType">the asset type to retrieve</param>
        /// <param name="viewType">the viewType corresponding with the specified asset types</param>
        /// <param name="countPerGroup">the optional count of assets per asset group</param>
        /// <returns><see cref="AsyncResponse{T}"/> of <see cref="IList{T}"/> of <see cref="AssetGroup"/></returns>
        AsyncResponse<IList<AssetGroup>> GetAssetGroups(Taxa taxa, AssetType assetType, ViewType viewType, int countPerGroup = 10);
        /// <summary>
        /// The async form of GetAssetGroups with the same arguments; countPerGroup limits each
        /// category separately, so the total can reach the number of groups times countPerGroup,
        /// for example 3 groups of 10 giving 30.
        /// </summary>
        Task<AsyncResponse<IList<AssetGroup>>> GetAssetGroupsAsync(Taxa taxa, AssetType assetType, ViewType viewType, int countPerGroup = 10);

        /// <summary>
        /// Retrieves asset items, grouped by category
        /// </summary>
        /// <param name="assetType">the asset type to retrieve</param>
        /// <param name="viewType">the viewType corresponding with the specified asset types</param>
        /// <param name="countPerGroup">the optional count of assets per asset group</param>
        /// <param name="filtered">true if the results should be filtered by preference</param>
        /// <returns><see cref="AsyncResponse{T}"/> of <see cref="IList{T}"/> of <see cref="AssetGroup"/></returns>
        AsyncResponse<IList<AssetGroup>> GetViewAllAssetGroups(AssetType assetType, ViewType viewType, int countPerGroup = 10, bool filtered = true);

        /// <summary>
        /// Retrieves asset items, grouped by category
        /// </summary>
        /// <param name="assetType">the asset type to retrieve</param>
        /// <param name="viewType">the viewType corresponding with the specified asset types</param>
        /// <param name="countPerGroup">the optional count of assets per asset group</param>
        /// <param name="filtered">true if the results should be filtered by preference</param>
        /// <returns><see cref="AsyncResponse{T}"/> of <see cref="IList{T}"/> of <see cref="AssetGroup"/></returns>
        Task<AsyncResponse<IList<AssetGroup>>> GetViewAllAssetGroupsAsync(AssetType assetType, ViewType viewType, int countPerGroup = 10, bool filtered = true);

        /// <summary>
        /// Retrieves asset items, grouped by category
        /// </summary>
        /// <param name="assetTypeIds">the ids of the asset types to retrieve</param>
        /// <param name="viewType">the viewType corresponding with the specified asset types</param>
        /// <param name="countPerGroup">the optional count of assets per asset group</param>
        /// <param name="filtered">true if the results should be filtered by preference</param>
        /// <returns><see cref="AsyncResponse{T}"/> of <see cref="IList{T}"/> of <see cref="AssetGroup"/></returns>
        Task<AsyncResponse<IList<AssetGroup>>> GetViewAllAssetGroupsAsync(string[] assetTypeIds, ViewType viewType, int countPerGroup = 10, bool filtered = true);


        /// <summary>
        /// Retrieves all the AssetListFilters for a given FilterType and ViewType
        /// </summary>
        /// <param name="filterType">AssetTypeFilter or TaxaFilter, specifies which type of filters to retrieve</param>
        /// <param name="viewType">SurgeonApp or PatientEd, specifies which view type filters to retrieve</param>
        /// <returns>AsyncResponse of AssetListFilters</returns>
        Task<AsyncResponse<AssetListFilters>> GetAssetListFiltersAsync(FilterType filterType, ViewType viewType);

        /// <summary>
        /// Updates the Filter for a given AssetType and ViewType.
        /// </summary>
        /// <param name="assetTypeFilter">The AssetTypeFilter to be updated</param>
        /// <param name="viewType">SurgeonApp or PatientEd, specifies which view type filters to retrieve</param>
        /// <returns>AsyncResponse with type bool</returns>
        Task<AsyncResponse<bool>> UpdateAssetTypeFilterAsync( AssetTypeFilter assetTypeFilter, ViewType viewType, List<AssetTypeFilter> filters = null );

        /// <summary>
        /// Updates the Filter for a given TaxaType and ViewType.
        /// </summary>
        /// <param name="assetTypeFilter">The TaxaFilter to be updated</param>
        /// <param name="viewType">SurgeonApp or PatientEd, specifies which view type filters to retrieve</param>
        /// <returns>AsyncResponse with type bool</returns>
        Task<AsyncResponse<bool>> UpdateTaxaFilterAsync( TaxaFilter assetTypeFilter, ViewType viewType, List<TaxaFilter> filters = null );

        /// <summary>
        /// Updates the Filter for a given LocaleType and ViewType.
        /// </summary>
        /// <param name="localeFilter">The LocaleFilter to be updated</param>
        /// <param name="viewType">SurgeonApp or PatientEd, specifies which view type filters to retrieve</param>
        /// <returns>AsyncResponse with type bool</returns>
        Task<AsyncResponse<bool>> UpdateLocaleFilterAsync(LocaleFilter localeFilter, ViewType viewType, List<LocaleFilter> filters = null);

        /// <summary>
        /// Retrieves asset items, grouped by category, in a synchronous manner.
        /// </summary>
        /// <param name="keywords">the keywords that will be used to perform a search for asset items</param>
        /// <param name="assetType">the asset type to retrieve</param>
        /// <param name="viewType">the viewType corresponding with the specified asset types</param>
        /// <param name="countPerGroup">the optional count of assets per asset group</param>
        /// <returns><see cref="AsyncResponse{T}"/> of <see cref="IList{T}"/> of <see cref="AssetGroup"/></returns>
        AsyncResponse<IList<AssetGroup>> GetKeywordSearchAssetGroups(string keywords, AssetType assetType, ViewType viewType, int countPerGroup = 10);

        /// <summary>
        /// Retrieves asset items, grouped by category, in an asyncrhonous manner.
        /// </summary>
        /// <param name="keywords">the keywords that will be used to perform a search for asset items</param>
        /// <param name="assetType">the asset type to retrieve</param>
        /// <param name="viewType">the viewType corresponding with the specified asset types</param>
        /// <param name="countPerGroup">the optional count of assets per asset group</param>
        /// <returns><see cref="AsyncResponse{T}"/> of <see cref="IList{T}"/> of <see cref="AssetGroup"/></returns>
        Task<AsyncResponse<IList<AssetGroup>>> GetKeywordSearchAssetGroupsAsync(string keywords, AssetType assetType, ViewType viewType, int countPerGroup = 10);

        /// <summary>
        /// Retrieves an asset item using an asset id encoded in Base 64. Generally used for deep linking.
        /// </summary>
        /// <param name="base64Id">the base 64 encoded id of the asset item</param>
        /// <returns><see cref="AsyncResponse{T}"/> of <see cref="AssetItem"/></returns>
        Task<AsyncResponse<AssetItem>> GetAssetByBase64IdAsync(string base64Id);

        /// <summary>
        /// Retrieves an asset item matching the code
        /// </summary>
        /// <param name="id">the id of the asset item</param>
        /// <returns><see cref="AsyncResponse{T}"/> of <see cref="AssetItem"/></returns>
        Task<AsyncResponse<AssetItem>> GetAssetByIdAsync(string id);

        /// <summary>
        /// Retrieves a collection object and all its assets. Used for opening a curated collection
        /// </summary>
        /// <param name="id">the id of the collection</param>
        /// <returns><see cref="AsyncResponse{T}"/> of <see cref="Collection"/></returns>
        Task<AsyncResponse<Collection>> GetCollectionByIdAsync(string id);

        /// <summary>
        /// Retrieves the curated collections
        /// </summary>
        /// <param name="count">0 to get all.</param>
        Task<AsyncResponse<IList<Collection>>> GetCuratedCollectionsAsync(AssetType assetType, ViewType viewType, Taxa taxa, string searchString, int count, bool filtered);
        /// <summary>
        /// Returns only the number of curated collections, so a count can be shown without loading
        /// the collections themselves.
        /// </summary>
        Task<AsyncResponse<int>> GetCuratedCollectionsCountAsync();
    }
}
