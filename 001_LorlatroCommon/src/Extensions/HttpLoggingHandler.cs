/*
 * Delegating handler that reads text-based request and response bodies around the inner handler,
 * passes the response headers to UpdateHeaders, and reports cancellations through OnTimeOut before
 * rethrowing them. A body counts as text when it is StringContent or when its Content-Type
 * contains one of a short list of substrings.
 */
using Lorlatro.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;

namespace Lorlatro.Common.Extensions
{
    public class HttpLoggingHandler : DelegatingHandler, IHttpResponseHeader, IHttpTimeOut
    {
        /// <summary>
        /// Each entry is matched anywhere in the lowercased Content-Type, so application/json;
        /// charset=utf-8 matches on json.
        /// </summary>
        private readonly string[] types = new[] { "html", "text", "xml", "json", "txt", "x-www-form-urlencoded" };

		/// <summary>
		/// Optional; receives the exception and the request URI when the send is cancelled, which
		/// HttpClient also does when a request times out.
		/// </summary>
		public Action<Exception, string> OnTimeOut { get; set; }

        public Action<Dictionary<string,string>> UpdateHeaders { get; set; }

        protected override async System.Threading.Tasks.Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            await System.Threading.Tasks.Task.Delay(1).ConfigureAwait(false);

            if (request.Content != null)
            {
                if (request.Content is StringContent || IsTextBasedContentType(request.Headers) || IsTextBasedContentType(request.Content.Headers))
                {
                    await request.Content.ReadAsStringAsync();
                }
            }

            try
            {
                var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

                if (UpdateHeaders != null) {
                    // Each header becomes one entry whose values are joined with semicolons; only
                    // response headers are passed, not content headers such as Content-Type.
                    var headers = response.Headers.ToDictionary(p => p.Key, p => string.Join(";", p.Value));
                    UpdateHeaders(headers);
                }
                if (response.Content != null)
                {
                    if (response.Content is StringContent || IsTextBasedContentType(response.Headers) || IsTextBasedContentType(response.Content.Headers))
                    {
                        await response.Content.ReadAsStringAsync();
                    }
                }
                return response;
            }
			catch (System.Threading.Tasks.TaskCanceledException e)
			{
				if (OnTimeOut != null)
				{
					OnTimeOut(e, request.RequestUri.ToString());
				}
				// Rethrown after the callback so callers still see the cancellation.
				throw;
			}
			catch (Exception)
            {
                throw;
            }
		}

		private bool IsTextBasedContentType(HttpHeaders headers)
		{
			IEnumerable<string> values;
			// A headers collection without Content-Type counts as not text.
			if (!headers.TryGetValues("Content-Type", out values)) return false;
			var header = string.Join(" ", values).ToLowerInvariant();
			return types.Any(t => header.Contains(t));
		}
    }
}
