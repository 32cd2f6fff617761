/*
 * Adapts an IDownloadable to DownloadHelper by passing its Id, StreamUrl, FileName and FileType to
 * the base constructor along with the cancellation token and optional progress reporter. The Id is
 * passed twice, as both the first and third base arguments.
 */
using System;
using System.Threading;
using ModernHttpClient;
using System.Net.Http;
using System.Net.Http.Headers;
using Lorlatro.Common.Models;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SQLite;
using Newtonsoft.Json;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Interfaces;
using CommonServiceLocator;
using Lorlatro.Common.Helpers;
using SurgeonApp.Common.Helpers;

namespace SurgeonApp.Common
{
	public class ResourceDownloadHelper : DownloadHelper
	{
		public ResourceDownloadHelper(IDownloadable assetToDownload, CancellationToken token = default(CancellationToken), IProgress<DownloadProgress> progessReporter = null) : 
					base(assetToDownload.Id, assetToDownload.StreamUrl, assetToDownload.Id, assetToDownload.FileName, assetToDownload.FileType, token, progessReporter)
		{
			// The base constructor has already run, so this replaces any Progress it set with one
			// keyed by the same Id that also carries the downloadable item.
			Progress = new DownloadProgress(assetToDownload.Id) { Item = assetToDownload };
		}
	}
}
