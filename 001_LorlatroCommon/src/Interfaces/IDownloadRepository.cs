/*
 * Repository contract that adds or removes downloaded assets by id and lists them filtered by a
 * comma-separated status string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lorlatro.Common.Models;
using SQLite;

namespace Lorlatro.Common.Interfaces
{
    public interface IDownloadRepository : IRepository
    {
        Task<bool> AddAsync(DownloadedAssetItem assetItem);

        Task<bool> RemoveAsync(string id);

        Task<IList<DownloadedAssetItem>> DownloadedAssets(string downloadStatus = "1,3,4");
    }
}
