/*
 * Covers user database create, teardown and refresh; unlike IRepository, none of these calls takes
 * a cancellation token.
 */
using Lorlatro.Common.Models;
using System.Threading.Tasks;

namespace Lorlatro.Common.Interfaces
{
    // Mark: User Repository

    public interface IUserRepository
    {
        Task CreateDatabaseAsync();
        Task TeardownDatabaseAsync();
        Task RefreshDatabaseAsync();
    }
}
