/*
 * Declares a Refit HTTP client for a search service; Refit generates the implementation from the
 * attributes. Every method sends the caller's country as a Geo-Country header, the search term as
 * q, and paging as string page and perpage values. Suggestions returns plain strings, while the
 * two document queries return SearchResponse lists, and the second of those adds an asset_types
 * filter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;
using SurgeonApp.Common.Services.dto;
namespace SurgeonApp.Common.Services
{
    /// <summary>
    /// Applies the Accept header to every request made through this interface.
    /// </summary>
    [Headers("Accept: application/json")]
    public interface ISearchApi
    {
        /// <summary>
        /// Refit appends q, page and perpage to the fixed types=asset query, so omitted paging
        /// yields page 1 with 20 results.
        /// </summary>
        [Get("/domains/lorlatrocom/suggest?types=asset")]
        Task<IList<string>> Suggestions([Header("Geo-Country")] string country, [AliasAs("q")]string searchTerm, [AliasAs("page")]string page = "1", [AliasAs("perpage")]string perPage = "20");

        //For retreiving more detailed assets we can specify the doc types
        [Get("/domains/lorlatrocom/documents?types=asset&file_type=aud,doc,pdf,ppt,vid,xls,ebk,imp")]
        Task<IList<SearchResponse>> Assets([Header("Geo-Country")] string country, [AliasAs("q")]string searchTerm, [AliasAs("page")]string page = "1", [AliasAs("perpage")]string perPage = "20", [AliasAs("taxonomy_ids")]string taxonomyFilterIds = "");

        //For retreiving more detailed assets we can specify the doc types
        [Get("/domains/lorlatrocom/documents?types=asset&file_type=aud,doc,pdf,ppt,vid,xls,ebk,imp")]
        Task<IList<SearchResponse>> AssetsByAssetTypes([Header("Geo-Country")] string country, [AliasAs("q")]string searchTerm, [AliasAs("page")]string page = "1", [AliasAs("perpage")]string perPage = "20", [AliasAs("asset_types")]string assetTypes = "", [AliasAs("taxonomy_ids")]string taxonomyFilterIds = "");
    }
}
