/*
 * Delegating handler that forwards requests unchanged, passes each response's headers to
 * UpdateHeaders, and calls OnTimeOut before rethrowing a TaskCanceledException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;

namespace Lorlatro.Common.Extensions
{
	public class HttpResponseHeaderHandler : DelegatingHandler, IHttpResponseHeader, IHttpTimeOut
	{
		/// <summary>
		/// A null inner handler is replaced with a new HttpClientHandler, so this handler can serve
		/// as a client's whole pipeline.
		/// </summary>
		public HttpResponseHeaderHandler(HttpMessageHandler innerHandler) : base(innerHandler ?? new HttpClientHandler())
		{
		}

		public Action<Exception, string> OnTimeOut { get; set; }

        public Action<Dictionary<string,string>> UpdateHeaders { get; set; }

		protected override async System.Threading.Tasks.Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			try
			{
				var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                if (UpdateHeaders != null){
                    // Multiple values of one header are joined with semicolons into a single
                    // dictionary entry; content headers are not included.
                    var headers = response.Headers.ToDictionary(p => p.Key, p => string.Join(";", p.Value));
                    UpdateHeaders(headers);
                }
				return response;                
			}
			catch (System.Threading.Tasks.TaskCanceledException e)
			{
				if (OnTimeOut != null)
				{
					OnTimeOut(e, request.RequestUri.ToString());
				}
				throw;
			}
			catch(Exception)
			{
				throw;
			}
		}
	}
}
