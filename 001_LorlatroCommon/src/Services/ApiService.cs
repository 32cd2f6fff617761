/*
 * Wraps two lazily built HttpClients around a shared ApiClientParameters: one set up by
 * BasicConection and one by OAuthConection, chosen per call by isSecure. GetAsync<T> fetches a URL
 * with optional query parameters and turns the body into T. It produces a URL-decoded primitive or
 * string, an ExpandoObject, or a JSON-mapped object, and turns failed responses into ApiException.
 * The other two request methods return the raw response. Both clients report timeouts through a
 * response handler that sends an analytics event and cancels the CancellationTokenSource passed to
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Lorlatro.Common.Extensions;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lorlatro.Common.Services
{
    public class ApiService
    {
        #region Private Members
        IDevice _device;
        /// <summary>
        /// Resolved on first use, not in the constructor; within this class it is only needed to
        /// build an ApiException from an error response.
        /// </summary>
        IDevice device
        {
            get
            {
                if(_device == null)
                {
                    _device = ServiceLocator.Current.GetInstance<IDevice>();
                }
                return _device;
            }
        }
        HttpClient _httpClient;

        /// <summary>
        /// Built on first use and then reused for every non-secure call made through this instance.
        /// </summary>
        HttpClient httpclient
        {
            get
            {
                if(_httpClient == null)
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    var handleResponseHeaderHandler = new HttpResponseHeaderHandler(null)
                    {
                        UpdateHeaders = dictionary => headers = dictionary,
                        OnTimeOut = HandleHttpTimeoutAction,
                    };
                    _httpClient = new HttpClient(handleResponseHeaderHandler).BasicConection(parameters);
                }
                return _httpClient;
            }
        }

        HttpClient _secureHttpClient;

        HttpClient secureHttpClient
        {
            get
            {
                if(_secureHttpClient == null)
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    var handleResponseHeaderHandler = new HttpResponseHeaderHandler(null)
                    {
                        UpdateHeaders = dictionary => headers = dictionary,
                        OnTimeOut = HandleHttpTimeoutAction,
                    };
                    _secureHttpClient = new HttpClient(handleResponseHeaderHandler).OAuthConection(parameters);
                }
                return _secureHttpClient;
            }
        }

        private void HandleHttpTimeoutAction(Exception ex, string message)
        {
            ServiceLocator.Current.GetInstance<IAnalytics>().SendEvent("Sync", "Timeout", message);
            // Cancels the source shared with the constructor's caller, so every operation watching
            // its token is cancelled, not just the request that timed out.
            cts.Cancel();
        }

        private readonly ApiClientParameters parameters;
        private readonly CancellationTokenSource cts;

        #endregion

        #region Construction
        public ApiService(ApiClientParameters parameters, CancellationTokenSource cts)
        {
            // Fails at once when parameters is null, since both clients are built from it.
            if (parameters == null)
            {
                throw new NotImplementedException("ApiClientParameters not passed");
            }
            this.parameters = parameters;

            // Makes a private source when none is given, so the timeout handler always has a
            // source to cancel.
            if(cts == null)
            {
                cts = new CancellationTokenSource();
            }
            this.cts = cts;
        }

        ~ApiService()
        {
        }
        #endregion

        #region Requests
        /// <summary>
        /// isSecure defaults to true here, unlike SendAsync.
        /// </summary>
        public async Task<T> GetAsync<T>(string url, UrlParameters kvp = null,
                                         bool isSecure = true)
        {
            var sw = new Stopwatch();
            sw.Start();
            var propValue = string.Empty;
            // With kvp set, ToQueryString builds the request URI from the base url.
            var requestUri = kvp == null ? url : kvp.ToQueryString(url);
            try
            {
                using (var res = await (isSecure ? secureHttpClient : httpclient).GetAsync(requestUri)
                                    .ConfigureAwait(continueOnCapturedContext:false))
                {
                    if (res.IsSuccessStatusCode)
                    {
                        propValue = new StreamReader(res.Content.ReadAsStreamAsync().Result).ReadToEnd();
                        var resultType = typeof(T);
                        // Primitives, decimal and string are read as URL-decoded text and
                        // converted. For example, T = int with body "42" gives 42, and T = string
                        // with body "a%20b" gives "a b".
                        if (resultType.GetTypeInfo().IsPrimitive || resultType == typeof(decimal) ||
                            resultType == typeof(string))
                        {
                            propValue = WebUtility.UrlDecode(propValue);
                            return (T)Convert.ChangeType(propValue, typeof(T));
                        }
                        else if (resultType == typeof(ExpandoObject))
                        {
                            // ExpandoObjectConverter makes nested JSON objects ExpandoObjects as
                            // well, so their members can be read dynamically.
                            var expandoConverter = new ExpandoObjectConverter();
                            return JsonConvert.DeserializeObject<T>(propValue, expandoConverter);
                        }
                        else
                        {
                            return JsonConvert.DeserializeObject<T>(propValue);
                        }
                    }
                    // For a non-success status, the body is expected to be an ApiError. The inner
                    // catch lets the ApiException built from it pass through. Anything else, such
                    // as a body that is not valid JSON, becomes
                    // ApiException("UNKNOWN_LOGIN_ERROR").
                    try
                    {
                        propValue = await res.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext:false);
                        var error = JsonConvert.DeserializeObject<ApiError>(propValue);
                        throw new ApiException(device, error, "");
                    }
                    catch (ApiException)
                    {
                        throw;
                    }
                    catch
                    {
                        throw new ApiException("UNKNOWN_LOGIN_ERROR");
                    }
                }
            }
            catch (AggregateException aggex)
            {
                // A cancellation wrapped in an AggregateException is unwrapped, so callers can
                // catch OperationCanceledException directly.
                if (aggex.InnerException is OperationCanceledException)
                {
                    throw aggex.InnerException;
                }
                else
                {
                    throw aggex;
                }

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Passes the request, completion option and token straight through; the caller receives
        /// the response and must dispose it. isSecure defaults to false here.
        /// </summary>
        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
                                                         HttpCompletionOption responseHeadersRead,
                                                         CancellationToken cancelToken,
                                                         bool isSecure = false)
        {
            return await (isSecure ? secureHttpClient : httpclient).SendAsync(request, responseHeadersRead, cancelToken)
                                                                   .ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the response whatever its status code, with no ApiError handling; cancelToken
        /// lets the caller abort the request.
        /// </summary>
        public async Task<HttpResponseMessage> GetAsync(string requestUri,
                                                        CancellationToken cancelToken,
                                                        bool isSecure = true)
        {
            try
            {
                var current = new HttpRequestMessage();
                current.Method = HttpMethod.Get;
                return await (isSecure ? secureHttpClient : httpclient).GetAsync(requestUri, cancelToken)
                                                                       .ConfigureAwait(false);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
