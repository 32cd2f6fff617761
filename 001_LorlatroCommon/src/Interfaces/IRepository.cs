/*
 * Sets out database lifecycle operations: async create, delete, temp delete and refresh, a
 * synchronous update-script run by file name, and existence checks for the live and backup copies.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Lorlatro.Common.Interfaces
{
    public interface IRepository
    {
        Task CreateDatabaseAsync(CancellationToken ct);
        Task DeleteTempDatabaseAsync(CancellationToken ct);
        Task DeleteDatabaseAsync(CancellationToken ct);
        Task RefreshDatabaseAsync(CancellationTokenSource cts);
        bool RunUpdateScript(string sqlFileName);
        bool Exists { get; }
        bool BackupExists { get; }
    }
}
