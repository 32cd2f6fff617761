using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SurgeonApp.Common.Interfaces
{
    /// <summary>
    /// Handles recent, suggestive, offline and online searches; results come as AsyncResponse
    /// wrappers, with paged lists for queries.
    /// </summary>
    public interface ISearchManager
    {
        /// <summary>
        /// Adds a recent search
        /// </summary>
        Task<AsyncResponse<bool>> AddRecentSearch( RecentSearch recentSearch );

        /// <summary>
        /// The returned int is the number of recent searches removed.
        /// </summary>
        Task<AsyncResponse<int>> ClearRecentSearch();

        /// <summary>
        /// Removes one recent search, looked up by its id.
        /// </summary>
        Task<AsyncResponse<bool>> DeleteRecentSearch( string id );

        /// <summary>
        /// Removes stored recent searches based on count, which sets the limit the stored list is
        /// cut down to.
        /// </summary>
        Task<AsyncResponse<bool>> PurgeRecentSearch( int count );
        
        /// <summary>
        /// Retrieves the recent searches, grouping on the query and applying relevance and relevance on
        /// exact matches
        /// </summary>
        Task<PagableListAsyncResponse<IList<RecentSearch>>> GetRecentSearch( string query, int count );

        /// <summary>
        /// Retrieves the suggestive searches using the query from the website. Will match using the minimum amount of
        /// characters as defined by <see cref="SearchManagerConstants.MinimumSuggestiveSearchLength"/>
        /// </summary>
        Task<PagableListAsyncResponse<IList<RecentSearch>>> GetSuggestiveSearch(string query, int count);


        /// <summary>
        /// Searches the offline cache (downloads) of seach assets
        /// </summary>
        /// <param name="keywords">the keywords to search for</param>
        /// <param name="page">the page of results to grab from</param>
        /// <param name="perPage">the amount of results to retrieve</param>
        /// <param name="viewType">the viewtype being searched on</param>
        Task<PagableListAsyncResponse<IList<AssetItem>>> OfflineSearchAssetsAsync(string keywords, int page, int perPage, ViewType viewType);

        /// <summary>
        /// Searches against the website for the supplied serach criteria
        /// </summary>
        /// <param name="keywords">the keywords to search for</param>
        /// <param name="page">the page of results to grab from</param>
        /// <param name="perPage">the amount of results to retrieve</param>
        /// <param name="assetListFilters">any defined filters to apply to the search request</param>
        Task<PagableListAsyncResponse<IList<AssetItem>>> OnlineSearchAssetsAsync(string keywords, int page, int perPage, AssetListFilters assetListFilters);
    }
}
