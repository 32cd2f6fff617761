/*
 * Repository contract for asset filters: seeding default locale filters for a locale id, copying
 * filters, and setting or clearing asset type filter order.
 */
using System.Threading.Tasks;
using Lorlatro.Common.Models;

namespace Lorlatro.Common.Interfaces
{
	public interface IAssetRepository : IRepository
	{
        Task<bool> InsertDefaultLocaleFiltersAsync(string localeId);
        Task CopyFiltersAsync();

        Task<bool> RemoveAssetTypesFilterOrder();
        Task<bool> SetAssetTypeFilterOrderAsync(string assetTypeId, int filterOrder);
    }
}
