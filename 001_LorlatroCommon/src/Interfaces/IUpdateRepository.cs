/*
 * Has a single async promote call, taking the cancellation token first and then a delete flag.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Lorlatro.Common.Interfaces
{
    public interface IUpdateRepository
    {
        Task<bool> PromoteDatabaseAsync(CancellationToken ct, bool delete);
    }
}
