/*
 * Adds recent-search storage to the IRepository lifecycle: add, clear, delete by id, purge given a
 * count, and fetch by query up to a count.
 */
using Lorlatro.Common.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lorlatro.Common.Interfaces
{
    public interface ISupportRepository : IRepository
    {
        Task AddRecentSearch(RecentSearch recentSearch);
        Task<int> ClearRecentSearch();
        Task<int> DeleteRecentSearch(string id);
        Task<int> PurgeRecentSearch(int count);
        Task<IList<RecentSearch>> GetRecentSearch(string query, int count);
    }
}
