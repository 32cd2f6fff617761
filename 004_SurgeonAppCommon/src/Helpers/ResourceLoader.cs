/*
 * Downloads image bytes over HTTP using a bearer token taken from Settings. GetImageDataAsync
 * forwards to DownloadImageDataAsync. That method creates an HttpClient on a NativeMessageHandler
 * for each call, sets the Authorization and Accept headers, and returns the response body as
 * bytes.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using SurgeonApp.Common.Interfaces;
using CommonServiceLocator;
using Lorlatro.Common.Interfaces;

using System.Collections.Generic;


using ModernHttpClient;

using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;

namespace SurgeonApp.Common.Helpers
{
	public class ResourceLoader : IResourceLoader
	{

		/// <summary>
		/// Static, so the token is shared by every instance and refreshed from Settings whenever
		/// the stored token changes.
		/// </summary>
		static string authorizationKey = "";
		/// <summary>
		/// Settings is read on every access, so a token changed elsewhere is sent with the next
		/// request.
		/// </summary>
		string AuthorizationKey
		{
			get
			{
				if (authorizationKey != Settings.AuthenticationToken)
				{
					authorizationKey = Settings.AuthenticationToken; 
				} 
				return authorizationKey;
			}
		}

		Dictionary<string, string> authHeader = null;
		/// <summary>
		/// The header dictionary is built on first access and then cached, so it keeps whatever key
		/// was current at that moment.
		/// </summary>
		Dictionary<string, string> AuthHeader
		{
			get
			{
				if (authHeader == null)
				{
					authHeader = new Dictionary<string, string>();
					authHeader.Add("Bearer", AuthorizationKey);
				}
				return authHeader;
			}
		}

		public async Task<byte[]> GetImageDataAsync(string resourceUrl, bool secure = true)
		{
			return await DownloadImageDataAsync(resourceUrl, secure);
		}

		async Task<byte[]> DownloadImageDataAsync(string resourceUrl, bool secure = true)
		{
			// The client and its handler are disposed when the call finishes, so no connection
			// state is kept between downloads.
			using (var client = new HttpClient(new NativeMessageHandler()))
			{
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AuthorizationKey);
				client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("text/html"));
				
				try
				{
					// Awaited, so the calling thread is not blocked while headers arrive.
					using (var response = await client.GetAsync(resourceUrl))
					{
						// A non-success status code throws HttpRequestException here, so callers
						// receive either the full body or an exception, never an error page's
						// bytes.
						response.EnsureSuccessStatusCode();
						return await response.Content.ReadAsByteArrayAsync();
					}
				}
				catch (Exception e)
				{
					throw e;
				}
			}		
		}
	}
}
