/*
 * Configures an HttpClient for one of three authentication schemes: a bearer token, Basic
 * credentials, or a JWT fetched on demand. Each setup sets BaseAddress and appends default
 * headers, including a User-Agent that is built once from the device's package name and version
 * and then shared. The JWT path checks the token cached on the parameters and, when it is missing
 * or expired, blocks on a token request whose result is written back both to the parameters and to
 * Settings. The setups append headers rather than replace them, so each is meant to run once on a
 * fresh client before its first request.
 */
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using Lorlatro.Common.Services;
using System.Threading.Tasks;
using CommonServiceLocator;
using System;
using System.Diagnostics;
using Refit;
using System.Net.Http.Headers;
using System.Net.Http;

namespace Lorlatro.Common.Extensions
{
    public static class HttpClientExtensions
    {
        #region Fields

        /// <summary>
        /// Resolved lazily from the service locator by Device and then kept for the life of the
        /// process.
        /// </summary>
        private static IDevice _iDevice;
        /// <summary>
        /// Built on first use by UserAgent; null means it has not been built yet.
        /// </summary>
        private static ProductInfoHeaderValue _userAgent = null;

        #endregion

        #region Public Methods

        public static HttpClient OAuthConection(this HttpClient client, ApiClientParameters parameters)
        {
            client.BaseAddress = new Uri(parameters.ApiDomain);
            // An empty token is only reported as an analytics debug event; the client is still set
            // up and sends the Bearer scheme with that value.
            if (string.IsNullOrEmpty(parameters.AuthenticationToken))
            {
                ServiceLocator.Current.GetInstance<IAnalytics>().SendEvent(
                    "Debug", "AuthenticationToken", "AuthenticationToken is empty");
            }
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", parameters.AuthenticationToken);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.UserAgent.Add(HttpClientExtensions.UserAgent);
            return client;
        }

        public static HttpClient BasicConection(this HttpClient client, ApiClientParameters parameters)
        {
            client.BaseAddress = new Uri(parameters.ApiDomain);
            // The credentials string is UTF-8 encoded and Base64-encoded as it is, so it must
            // already be in the user:password form that Basic auth expects.
            var credentialsAsBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(parameters.LorlatroClientCredentials));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentialsAsBase64);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.UserAgent.Add(HttpClientExtensions.UserAgent);
            return client;
        }

        public static HttpClient JWTConection(this HttpClient client, ApiClientParameters parameters, string language)
        {
            // Fetch a new token when none is held, no expiry is recorded, or the expiry is now or
            // past; e.g. an ExpiresIn of 3600 keeps the token for an hour from the moment it is
            // stored.
            if (string.IsNullOrEmpty(parameters.JwtToken) || !parameters.JwtTokenExpiration.HasValue || parameters.JwtTokenExpiration <= DateTime.UtcNow)
            {
                // Blocks the calling thread until the token request finishes; a failure surfaces
                // here as an AggregateException from Task.Result.
                var response = GetAuthenticationResponse(parameters);
                parameters.JwtToken = response.AccessToken;
                parameters.JwtTokenExpiration = DateTime.UtcNow.AddSeconds(response.ExpiresIn);
            }

            // Uses the search path rather than ApiDomain as the base; Accept-Language falls back
            // to parameters.Locale when language is null or whitespace.
            client.BaseAddress = new Uri(parameters.LorlatroSearchPath);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", parameters.JwtToken);
            client.DefaultRequestHeaders.UserAgent.Add(HttpClientExtensions.UserAgent);
            client.DefaultRequestHeaders.Add("Accept-Language", string.IsNullOrWhiteSpace(language) ? parameters.Locale : language);
            return client;
        }

        #endregion

        #region Private Members

        private static AuthenticationResponse GetAuthenticationResponse(ApiClientParameters parameters)
        {
            // Runs the async token request on the thread pool and waits on Result, which gives
            // JWTConection a synchronous call.
            var task = Task<AuthenticationResponse>.Run(async () =>
                        {
                            try
                            {
                                // The auth client gets only a base address and no default headers;
                                // the token and the consumer id travel as arguments to
                                // Authenticate.
                                var jwtApi = RestService.For<IJwtAuthApi>(JWTAuthConection(new HttpClient(), parameters), new RefitSettings(new NewtonsoftJsonContentSerializer()));
                                var loginResponse = await jwtApi.Authenticate(
                                    parameters.AuthenticationToken,
                                    parameters.LorlatroSearchAuthConsumerCustomId,
                                    "token").ConfigureAwait(false);

                                // Mirrors the new token into Settings, in addition to what
                                // JWTConection stores on the parameters.
                                Settings.JwtToken = loginResponse.AccessToken;
                                Settings.JwtTokenExpiration = DateTime.UtcNow.AddSeconds(loginResponse.ExpiresIn);

                                return loginResponse;
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                        });
            return task.Result;
        }

        static HttpClient JWTAuthConection(this HttpClient client, ApiClientParameters parameters)
        {
            client.BaseAddress = new Uri(parameters.LorlatroSearchAuthPath);
            return client;
        }

        private static IDevice Device
        {
            get
            {
                if (_iDevice == null)
                {
                    _iDevice = ServiceLocator.Current.GetInstance<IDevice>();
                }
                return _iDevice;
            }
        }

        private static ProductInfoHeaderValue UserAgent
        {
            get
            {
                if (_userAgent == null)
                {
                    // The version is the first space-separated part of AppVersion; e.g. "2.4.1
                    // (310)" becomes 2.4.1.
                    _userAgent = new ProductInfoHeaderValue(Device.PackageName, Device.AppVersion().Split(' ')[0]);
                }
                return _userAgent;
            }
        }

        #endregion
    }
}
