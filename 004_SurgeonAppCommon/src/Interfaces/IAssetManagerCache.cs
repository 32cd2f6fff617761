using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SurgeonApp.Common.Interfaces
{
    /// <summary>
    /// Cached sources of listing data; each call reads the local cache unless forceRefresh is true,
    /// which fetches from the source again.
    /// </summary>
    public interface IAssetManagerCache
    {
        /// <summary>
        /// Retrieves up to <paramref name="count"/> the most recently changed asset items that meet the criteria
        /// </summary>
        /// <param name="count">the maximum number of asset items to retrieve</param>
        /// <param name="deviceLocale">the language code for the device's culture info, i.e. 'en-US', or 'fr-FR'</param>
        /// <param name="forceRefresh">true to retrieve asset items directly from Azure, false otherwise</param>
        /// <returns>List of <see cref="AssetItem"/></returns>
        Task<IList<AssetItem>> LatestPatientEducationAnimationAsync(int count, string deviceLocale, bool forceRefresh = false);

        /// <summary>
        /// Retrieves up to <paramref name="count"/> the most recently changed asset items that meet the criteria
        /// </summary>
        /// <param name="count">the maximum number of asset items to retrieve</param>
        /// <param name="deviceLocale">the language code for the device's culture info, i.e. 'en-US', or 'fr-FR'</param>
        /// <param name="forceRefresh">true to retrieve asset items directly from Azure, false otherwise</param>
        /// <returns>List of <see cref="AssetItem"/></returns>
        Task<IList<AssetItem>> TechniqueGuides(int count, string deviceLocale, bool forceRefresh = false);

        /// <summary>
        /// Retrieves up to <paramref name="count"/> the most recently changed asset items that meet the criteria
        /// </summary>
        /// <param name="count">the maximum number of asset items to retrieve</param>
        /// <param name="deviceLocale">the language code for the device's culture info, i.e. 'en-US', or 'fr-FR'</param>
        /// <param name="forceRefresh">true to retrieve asset items directly from Azure, false otherwise</param>
        /// <returns>List of <see cref="AssetItem"/></returns>
        Task<IList<AssetItem>> LatestVideos(int count, string deviceLocale, bool forceRefresh = false);

        /// <summary>
        /// Retrieves features from Azure
        /// </summary>
        /// <param name="featureType">the ordinal <see cref="FeatureType"/> value of the feature to retrieve</param>
        /// <param name="count">the maximum number of features to retrieve</param>
        /// <param name="forceRefresh">true to re-download the features from the source, false otherwise</param>
        /// <param name="viewType">the current ViewType</param>
        /// <returns>List of <see cref="Feature"/></returns>
        Task<IList<Feature>> Features(int featureType, ViewType viewType, int count = 7, bool supoortsViewMore = true, bool forceRefresh = false);
        /// <summary>
        /// Like the other members, passing forceRefresh as true skips the cached copy.
        /// </summary>
        Task<IList<SalesResourceSectionItem>> SalesResourceSectionItems(bool forceRefresh = false);
        /// <summary>
        /// count limits how many curated collections are returned; forceRefresh set to true
        /// bypasses the cache.
        /// </summary>
        Task<IList<Collection>>  CuratedCollectionsAsync(int count, bool forceRefresh = false);
        
    }
}
