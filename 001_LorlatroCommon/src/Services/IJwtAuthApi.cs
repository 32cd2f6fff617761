/*
 * Refit client whose single POST sends the OAuth2 token, the consumer id and the grant type
 * (default "token") as query values under their AliasAs names, accepting JSON.
 */
using Refit;
using System.Threading.Tasks;

namespace Lorlatro.Common.Services
{
    // JWT
    [Headers("Accept: application/json")]
    public interface IJwtAuthApi
    {
        [Post("/v1/authenticate")]
        Task<AuthenticationResponse> Authenticate([AliasAs("v1_oauth2_token")] string oauth2_token, [AliasAs("consumer_custom_id")] string consumerCustomId, [AliasAs("grant_type")] string grantType = "token");
    }
}
