/*
 * Fetches assets, features and collections from a remote JSON API and builds download and stream
 * URLs for assets. Every fetch sends an HTTP GET through an HttpClient set up by OAuthConection,
 * and sends any failure status to ThrowException. Successful bodies are streamed into one shared
 * JsonSerializer whose converters shape the DTOs. The paged path first makes a one-item probe
 * request to read the total count, then fetches every page at once and joins the results in page
 * order. A lazily built client is shared by most calls, and its timeout handler cancels the
 * CancellationTokenSource passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using System.Text;
using System.Collections;
using System.IO;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Lorlatro.Common.Databases.SurgeonApp.Dtos;
using Refit;
using Lorlatro.Common.Extensions;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using Lorlatro.Common.Interfaces;
using System.Runtime.CompilerServices;
using Feature = Lorlatro.Common.Databases.SurgeonApp.Dtos.Feature;
using Collection = Lorlatro.Common.Databases.SurgeonApp.Dtos.Collection;
using ApiException = Lorlatro.Common.Models.ApiException;
using Lorlatro.Common.Dtos;
using System.Linq.Expressions;
using SQLite;

namespace Lorlatro.Common.Databases.SurgeonApp.Services
{
    public sealed class LorlatroApiClient
    {
        /// <summary>
        /// Built once in the constructor with the custom converters and reused by every
        /// deserialization, so converter setup is not repeated per request.
        /// </summary>
        JsonSerializer _serializer;
        private IDevice _device;
        private HttpClient _httpClient;

        private readonly ApiClientParameters parameters;
        private readonly CancellationTokenSource cts;
        private readonly ILog log;

        /// <summary>
        /// Resolved from the service locator on first use and then cached; only ThrowException
        /// needs it, when it builds an ApiException from a parsed ApiError.
        /// </summary>
        private IDevice device => _device ?? (_device = ServiceLocator.Current.GetInstance<IDevice>());

        /// <summary>
        /// Shared client, created on first access and reused afterwards, so CancelAllRequests can
        /// cancel its pending requests. GetAssetForIdAsync and GetCollectionForIdAsync make their
        /// own per-call clients, so that cancel does not reach them.
        /// </summary>
        private HttpClient client
        {
            get
            {
                if (_httpClient == null)
                {
                    var headers = new Dictionary<string, string>();
                    // The handler's OnTimeOut is routed to HandleHttptimeoutAction, which reports
                    // the timeout and cancels the shared token source.
                    var handler = new HttpResponseHeaderHandler(null)
                    {
                        UpdateHeaders = dictionary => headers = dictionary,
                        OnTimeOut = HandleHttptimeoutAction
                    };
                    _httpClient = new HttpClient(handler).OAuthConection(parameters);
                }
                return _httpClient;
            }
        }

        /// <summary>
        /// Throws ArgumentException when parameters or log is null; cts is stored as given.
        /// </summary>
        public LorlatroApiClient(ApiClientParameters parameters, CancellationTokenSource cts, ILog log)
        {
            this.parameters = parameters ?? throw new ArgumentException("ApiClientParameters not passed");
            this.log = log ?? throw new ArgumentException("ILog not provided");
            this.cts = cts;

            var settings = new JsonSerializerSettings();
            settings.Converters.Add(new CollectionJsonConverter());
            // The asset converter receives the API domain, country and rendition id, so assets are
            // shaped for this client's parameters while they are read.
            settings.Converters.Add(new AssetJsonConverter(parameters.ApiDomain, parameters.Country, parameters.Renditionid));
            settings.Converters.Add(new FeatureJsonConverter());

            _serializer = JsonSerializer.Create(settings);
        }

        ~LorlatroApiClient()
        {
        }

        /// <summary>
        /// Fetches one asset by id from "{RequestJSONString}/{id}?{defaultQueryString}". It uses
        /// its own HttpClient, which is disposed when the call ends.
        /// </summary>
        public async Task<Asset> GetAssetForIdAsync(CancellationToken ct, string id)
        {
            var dto = new Asset();
            var url = $"{dto.RequestJSONString()}/{id}?{defaultQueryString}";
            try
            {
                using (var client = new HttpClient().OAuthConection(parameters))
                using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    // ResponseHeadersRead returns as soon as the headers arrive, so this check
                    // catches a cancellation that happened while waiting, before the body is read.
                    ct.ThrowIfCancellationRequested();

                    if (!response.IsSuccessStatusCode)
                    {
                        var statusCode = response.StatusCode;
                        var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        // ThrowException throws on every path, so the code below runs only for a
                        // success status.
                        ThrowException(statusCode, json);
                    }

                    // The body is streamed straight into the serializer, so the whole JSON text is
                    // never held in memory as a single string.
                    using (StreamReader sr = new StreamReader(await response.Content.ReadAsStreamAsync()))
                    using (JsonTextReader reader = new JsonTextReader(sr))
                    {
                        return _serializer.Deserialize<Asset>(reader);
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the exception with this method's name filled in by the caller attributes;
                // the bare throw then rethrows it with its original stack trace.
                HandleException(e);
                throw;
            }
        }

        /// <summary>
        /// Reaches only requests made through the shared client. Calling it before any request
        /// first creates that client.
        /// </summary>
        public void CancelAllRequests()
        {
            client.CancelPendingRequests();
        }

        /// <summary>
        /// Sends a "Sync"/"Timeout" analytics event with the handler's message, then cancels the
        /// token source given to the constructor, which stops work that uses its token.
        /// </summary>
        private void HandleHttptimeoutAction(Exception obj, string message)
        {
            ServiceLocator.Current.GetInstance<IAnalytics>().SendEvent("Sync", "Timeout", message);
            cts.Cancel();
        }

        /// <summary>
        /// The query is appended straight after the default query string with no separator, so the
        /// caller supplies any leading "&amp;".
        /// </summary>
        public async Task<List<Feature>> GetFeaturesAsync(CancellationToken ct, string query)
        {
            var dto = new Feature();
            var url = $"{dto.RequestJSONString()}{defaultQueryString}{query}";
            try
            {
                using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
                {
                    // Check for cancellation
                    ct.ThrowIfCancellationRequested();

                    if (!response.IsSuccessStatusCode)
                    {
                        var statusCode = response.StatusCode;
                        var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        ThrowException(statusCode, json);
                    }

                    // Since we have the correct Converter, we need to stream to get all data to
                    // add all the data to the correct object.
                    using (var content = await response.Content.ReadAsStreamAsync())
                    using (StreamReader sr = new StreamReader(content))
                    using (JsonTextReader reader = new JsonTextReader(sr))
                    {
                        // The body is a JSON array, which the feature converter turns into the
                        // list.
                        return _serializer.Deserialize<List<Feature>>(reader);
                    }
                }
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
        }

        /// <summary>
        /// Builds "{RequestJSONString}/{id}", turns the DTO's UrlParameters into a query string
        /// when there are any, and then adds the country and language pair through
        /// applyUrlParameters.
        /// </summary>
        public async Task<Collection> GetCollectionForIdAsync(CancellationToken ct, string id)
        {
            var dto = new Collection();
            var urlParameters = dto.UrlParameters;
            var baseUrl = $"{dto.RequestJSONString()}/{id}";
            var url = urlParameters == null ? baseUrl : urlParameters.ToQueryString(baseUrl);
            url = applyUrlParameters(url, defaultQueryString);
            try
            {
                using (var client = new HttpClient().OAuthConection(parameters))
                using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
                {
                    // Check for cancellation
                    ct.ThrowIfCancellationRequested();

                    if (!response.IsSuccessStatusCode)
                    {
                        var statusCode = response.StatusCode;
                        var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        ThrowException(statusCode, json);
                    }

                    using (StreamReader sr = new StreamReader(await response.Content.ReadAsStreamAsync()))
                    using (JsonTextReader reader = new JsonTextReader(sr))
                    {
                        return _serializer.Deserialize<Collection>(reader);
                    }
                }
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
        }

        /// <summary>
        /// Fetches the curated collections through the shared client, so CancelAllRequests can stop
        /// it.
        /// </summary>
        public async Task<List<Collection>> GetCollectionsAsync(CancellationToken ct)
        {
            var dto = new Collection();
            var urlParameters = dto.UrlParameters;
            var baseUrl = $"{dto.RequestJSONString()}/{"curated"}";
            var url = urlParameters == null ? baseUrl : urlParameters.ToQueryString(baseUrl);
            url = applyUrlParameters(url, defaultQueryString);

            try
            {
                using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
                {
                    // Check for cancellation
                    ct.ThrowIfCancellationRequested();

                    if (!response.IsSuccessStatusCode)
                    {
                        var statusCode = response.StatusCode;
                        var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        ThrowException(statusCode, json);
                    }

                    using (StreamReader sr = new StreamReader(await response.Content.ReadAsStreamAsync()))
                    using (JsonTextReader reader = new JsonTextReader(sr))
                    {
                        return _serializer.Deserialize<List<Collection>>(reader);
                    }
                }
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
        }

        /// <summary>
        /// Sets renditionid on the DTO's URL parameters before they are written into the query
        /// string, so the asset list is asked for in this client's rendition.
        /// </summary>
        public async Task<List<Asset>> GetAssetsAsync(CancellationToken ct)
        {
            var dto = new Asset();
            var urlParameters = dto.UrlParameters;
            urlParameters["renditionid"] = parameters.Renditionid;
            var baseUrl = dto.RequestJSONString();
            var url = urlParameters == null ? baseUrl : urlParameters.ToQueryString(baseUrl);
            url = applyUrlParameters(url, defaultQueryString);

            try
            {
                using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
                {
                    // Check for cancellation
                    ct.ThrowIfCancellationRequested();

                    if (!response.IsSuccessStatusCode)
                    {
                        var statusCode = response.StatusCode;
                        var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        ThrowException(statusCode, json);
                    }

                    using (StreamReader sr = new StreamReader(await response.Content.ReadAsStreamAsync()))
                    using (JsonTextReader reader = new JsonTextReader(sr))
                    {
                        return _serializer.Deserialize<List<Asset>>(reader);
                    }
                }
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
        }

        /// <summary>
        /// Fetches every item of type T across pages. pageSize sets per_page and the page count.
        /// With the default int.MaxValue, any positive total gives one page.
        /// </summary>
        public async Task<List<T>> GetAllPaggedAsync<T, I>(CancellationToken ct, string parameters = "", int pageSize = int.MaxValue) where T : BaseDto<I>, new()
        {
            string url = $"{BaseDto.GetJsonForType<T, I>()}{defaultQueryString}";

            if (!string.IsNullOrEmpty(parameters))
            {
                url = $"{url}&{parameters}";
            }

            var paggedItems = new List<T>();
            // One probe request reads the total count and returns one URL per page. A total of 0
            // gives an empty list, so no page requests are made and an empty list is returned.
            var urlsToProcess = await GetPaggedUrls(url, pageSize).ConfigureAwait(false);
            var tasks = new List<Task<IEnumerable<T>>>();

            for (int i = 0; i < urlsToProcess.Count; i++)
            {
                tasks.Add(ProcessURL<T, I>(urlsToProcess[i], ct));
            }


            // All pages are requested at the same time. WhenAll keeps the results in task order,
            // so items come back in page order. If any page fails, the await rethrows, and because
            // this method has no catch it is not logged here.
            var allAssets = await Task.WhenAll(tasks).ConfigureAwait(false);
            ct.ThrowIfCancellationRequested();
            allAssets.ForEach(_ => paggedItems.AddRange(_));

            return paggedItems;
        }

        /// <summary>
        /// Fetches and parses one page for GetAllPaggedAsync. Errors go straight to the caller
        /// through ThrowException, with no logging here.
        /// </summary>
        private async Task<IEnumerable<T>> ProcessURL<T, I>(string url, CancellationToken ct) where T : BaseDto<I>
        {
            using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var statusCode = response.StatusCode;
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    ThrowException(statusCode, json);
                }

                using (StreamReader sr = new StreamReader(await response.Content.ReadAsStreamAsync()))
                using (JsonTextReader reader = new JsonTextReader(sr))
                {
                    return _serializer.Deserialize<List<T>>(reader);
                }
            }
        }

        private async Task<IEnumerable<Asset>> ProcessURLAndParse(string url, CancellationToken ct)
        {
            using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var statusCode = response.StatusCode;
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    ThrowException(statusCode, json);
                }

                using (StreamReader sr = new StreamReader(await response.Content.ReadAsStreamAsync()))
                using (JsonTextReader reader = new JsonTextReader(sr))
                {
                    return _serializer.Deserialize<List<Asset>>(reader);
                }
            }
        }

        /// <summary>
        /// The parsed list comes from the streamed body, as in the other fetch helpers.
        /// </summary>
        private async Task<IEnumerable<Collection>> ProcessCollectionAndParse(string url, CancellationToken ct)
        {
            var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                var statusCode = response.StatusCode;
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                ThrowException(statusCode, json);
            }

            using (StreamReader sr = new StreamReader(await response.Content.ReadAsStreamAsync()))
            using (JsonTextReader reader = new JsonTextReader(sr))
            {
                return _serializer.Deserialize<List<Collection>>(reader);
            }
        }

        /// <summary>
        /// Fetches all items of type T in one request with no page or per_page parameters. Extra
        /// parameters are joined after the default query string with "&amp;".
        /// </summary>
        public async Task<IEnumerable<T>> GetAllAsync<T, I>(CancellationToken ct, string parameters = "", int pageSize = int.MaxValue) where T : BaseDto<I>, new()
        {
            string url = $"{BaseDto.GetJsonForType<T, I>()}{defaultQueryString}";

            if (!string.IsNullOrEmpty(parameters))
            {
                url = $"{url}&{parameters}";
            }

            try
            {
                using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        var statusCode = response.StatusCode;
                        var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        ThrowException(statusCode, json);
                    }

                    // Unlike the other readers, this one awaits the stream with
                    // ConfigureAwait(false), so the rest does not resume on the calling context.
                    using (StreamReader sr = new StreamReader(await response.Content.ReadAsStreamAsync().ConfigureAwait(false)))
                    using (JsonTextReader reader = new JsonTextReader(sr))
                    {
                        return _serializer.Deserialize<List<T>>(reader);
                    }
                }
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
        }

        /// <summary>
        /// The parameters argument hides the field of the same name, so the domain, country and
        /// rendition come from the argument. Its ApiDomain is used as a prefix with no "/" added.
        /// </summary>
        public string StreamUrl(Asset asset, ApiClientParameters parameters)
        {
            StringBuilder sb = new StringBuilder(parameters.ApiDomain);
            sb.AppendFormat("assets/{0}/download?cdn=false&quality=high&currentCountry={1}", asset.Id, parameters.Country);
            if (!string.IsNullOrEmpty(asset.RenditionId))
                sb.AppendFormat("&rendition={0}", asset.FileType == "aud" ? asset.RenditionId : parameters.Renditionid);

            return sb.ToString();
        }

        /// <summary>
        /// Builds the same URL as StreamUrl but without "&amp;quality=high".
        /// </summary>
        public string DownloadUrl(Asset asset, ApiClientParameters parameters)
        {
            StringBuilder sb = new StringBuilder(parameters.ApiDomain);
            sb.AppendFormat("assets/{0}/download?cdn=false&currentCountry={1}", asset.Id, parameters.Country);
            if (!string.IsNullOrEmpty(asset.RenditionId))
                sb.AppendFormat("&rendition={0}", asset.FileType == "aud" ? asset.RenditionId : parameters.Renditionid);

            return sb.ToString();
        }

        /// <summary>
        /// For example, Country "GB" and Language "en" give
        /// "currentCountry=GB&amp;currentLanguage=en". It is rebuilt from parameters on each use.
        /// </summary>
        private string defaultQueryString => $"currentCountry={parameters.Country}&currentLanguage={parameters.Language}";

        /// <summary>
        /// Turns a failed response into an ApiException and never returns normally. Known statuses
        /// map to fixed codes, and any other status uses the body parsed as ApiError.
        /// </summary>
        private void ThrowException(System.Net.HttpStatusCode statusCode, string json)
        {
            switch (statusCode)
            {
                // 404 and 502 both count as a missing or inactive file.
                case System.Net.HttpStatusCode.NotFound:
                case System.Net.HttpStatusCode.BadGateway:
                    throw new ApiException("FILE_INACTIVE_OR_NOT_FOUND");
                case System.Net.HttpStatusCode.Forbidden:
                    throw new ApiException("ACCESS_DENIED");
                case System.Net.HttpStatusCode.InternalServerError:
                    throw new ApiException("asdf", "InternalServerError");
                default:
                    break;
            }

            ApiError apiError;
            try
            {
                // A body that is not valid JSON for ApiError, or that parses to null (for example
                // an empty body), becomes the generic "ERROR" code.
                apiError = JsonConvert.DeserializeObject<ApiError>(json);
            }
            catch
            {
                throw new ApiException("ERROR");
            }

            if (apiError == null)
                throw new ApiException("ERROR");

            // The device is passed along with the parsed error, which resolves the lazy device
            // field at this point.
            throw new ApiException(device, apiError);
        }

        /// <summary>
        /// Asks for page 1 with one item per page, so the response is small but still carries the
        /// "x-total-count" header. This probe does not take the caller's cancellation token.
        /// </summary>
        private async Task<List<string>> GetPaggedUrls(string url, int pageSize)
        {
            int numberOfCallsNeeded = 1;

            var paggedUrlPlaceholder = $"{url}&page=1&per_page=1";

            using (var response = await client.GetAsync(paggedUrlPlaceholder).ConfigureAwait(false))
            {
                var s = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    ThrowException(response.StatusCode, s);
                }

                // If the header is missing, numberOfCallsNeeded stays 1 and the whole result is
                // fetched as a single page.
                if (response.Headers.TryGetValues("x-total-count", out IEnumerable<string> values))
                {
                    var totalCount = Convert.ToInt32(values.FirstOrDefault());
                    // Ceiling division: a total of 250 with pageSize 100 gives 2 + 1 = 3 pages, a
                    // total of 200 gives exactly 2, and a total of 0 gives 0.
                    numberOfCallsNeeded = (totalCount / pageSize) + ((totalCount % pageSize > 0) ? 1 : 0);
                }
            }

            var pageUrls = new List<string>(numberOfCallsNeeded);
            for (int page = 1; page <= numberOfCallsNeeded; page++)
            {
                // Pages are numbered from 1, matching the probe's page=1.
                pageUrls.Add($"{url}&page={page}&per_page={pageSize}");
            }

            return pageUrls;
        }

        /// <summary>
        /// Same probe-then-build flow as the string overload, but it edits the caller's
        /// UrlParameters in place. After it returns, the object holds the original select, per_page
        /// set to pageSize and page set to the last page number.
        /// </summary>
        private async Task<List<string>> GetPaggedUrls(string baseurl, UrlParameters urlParameters, int pageSize)
        {
            int numberOfCallsNeeded = 1;
            var tempSelect = urlParameters["select"];
            // The probe selects only the id field to keep its body small. The original select
            // value is saved so it can be put back before the page URLs are built.
            urlParameters["select"] = "id";
            urlParameters.Add("page", "1");
            urlParameters.Add("per_page", "1");
            var url = urlParameters == null ? baseurl : urlParameters.ToQueryString(baseurl);

            using (var response = await client.GetAsync(url).ConfigureAwait(false))
            {
                var s = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!response.IsSuccessStatusCode)
                {
                    ThrowException(response.StatusCode, s);
                }

                if (response.Headers.TryGetValues("x-total-count", out IEnumerable<string> values))
                {
                    var totalCount = Convert.ToInt32(values.FirstOrDefault());
                    Helpers.Logging.Shared.Info($"NUMBER OF ASSETS: {totalCount}");
                    numberOfCallsNeeded = (totalCount / pageSize) + ((totalCount % pageSize > 0) ? 1 : 0);
                }
            }

            var pageUrls = new List<string>(numberOfCallsNeeded);
            // Put back before building page URLs, so each page asks for the fields the caller
            // asked for, not just ids.
            urlParameters["select"] = tempSelect;
            urlParameters["per_page"] = pageSize.ToString();
            for (int page = 1; page <= numberOfCallsNeeded; page++)
            {
                // Each URL is built right after page is set, because all pages share the one
                // mutable parameters object.
                urlParameters["page"] = page.ToString();
                pageUrls.Add(urlParameters.ToQueryString(baseurl));
            }

            return pageUrls;
        }

        /// <summary>
        /// Joins the extra query text onto the URL with a single "&amp;". For "x?a=1" it gives
        /// "x?a=1&amp;{extra}", and for "x?a=1&amp;" the extra text is appended with no second
        /// "&amp;". A null or blank URL is returned unchanged.
        /// </summary>
        private string applyUrlParameters(string baseUrl, string urlParameters)
        {
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                return baseUrl;
            }

            string result;
            if (baseUrl.Substring(baseUrl.Length - 1).Equals("&"))
            {
                result = $"{baseUrl}{urlParameters}";
            }
            else
            {
                result = $"{baseUrl}&{urlParameters}";
            }
            return result;

        }

        /// <summary>
        /// The caller attributes are filled at each call site, so the log shows the fetch method
        /// and source location that caught the exception. Only the listed types are logged, and any
        /// other exception passes through with no entry, since callers rethrow in every case.
        /// </summary>
        public void HandleException(Exception ex, [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            switch (ex)
            {
                case SQLiteException e:
                    log.Error(string.Empty, e, methodName, sourceFilePath, sourceLineNumber);
                    break;
                // TaskCanceledException derives from OperationCanceledException, so it has to come
                // first, or the pattern below would already match it and this case could never be
                // reached.
                case TaskCanceledException e:
                    log.Error(string.Empty, e, methodName, sourceFilePath, sourceLineNumber);
                    break;
                case OperationCanceledException e:
                    log.Error(string.Empty, e, methodName, sourceFilePath, sourceLineNumber);
                    break;
                case AggregateException e:
                    log.Error(string.Empty, e, methodName, sourceFilePath, sourceLineNumber);
                    break;
                case HttpRequestException e:
                    log.Error(string.Empty, e, methodName, sourceFilePath, sourceLineNumber);
                    break;
            }
        }
    }
}
