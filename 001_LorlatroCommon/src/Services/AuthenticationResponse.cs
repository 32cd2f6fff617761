/*
 * Data shapes for authentication replies. AuthenticationResponse maps the snake_case fields of a
 * token response. AuthenticateResponse carries a client id, a token and the User, matched by
 * Json.NET on their property names.
 */
using Lorlatro.Common.Models;
using Newtonsoft.Json;

namespace Lorlatro.Common.Services
{
    public class AuthenticationResponse
    {
        [JsonProperty("token_type")]
        public string TokenType { get; set; }
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        /// <summary>
        /// A reply without expires_in leaves this at 0.
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
    }

    public class AuthenticateResponse
    {
        public string clientid { get; set; }
        public string oauth2token { get; set; }
        public User user { get; set; }

        public AuthenticateResponse()
        {

        }
    }
}
