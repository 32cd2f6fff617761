/*
 * Refit client whose single GET sends username, password, _method (default "GET") and grant_type
 * (default "password") as aliased query values, accepting JSON.
 */
using Refit;
using System.Threading.Tasks;

namespace Lorlatro.Common.Services
{
    [Headers("Accept: application/json")]
    public interface IOAuthApi
    {
        [Get("/auth/token/oauth2")]
        Task<AuthenticateResponse> Authenticate([AliasAs("username")] string username, [AliasAs("password")] string password, [AliasAs("_method")] string method = "GET", [AliasAs("grant_type")] string grantType = "password");
    }
}
