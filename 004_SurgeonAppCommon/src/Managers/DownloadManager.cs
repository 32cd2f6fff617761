/*
 * Tracks asset downloads through two stores: a dictionary of active download helpers keyed by
 * asset id, and a list of saved download records that is loaded on first use and kept in step with
 * a repository. DownloadAssetAsync reuses or creates a helper and starts it. The helper's
 * StateChanged handler, wired in CreateHelper, then writes records, raises status notifications,
 * sends analytics and calls Finish to drop finished helpers. Status queries check active helpers
 * first and fall back to the saved record, comparing hashes. Delete and clear paths remove the
 * file, the record and the helper, then announce Unknown status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PCLStorage;
using CommonServiceLocator;
using Lorlatro.Common.Models;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Databases.SurgeonApp;
using Lorlatro.Common.Helpers;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Interfaces;
using System.Threading;
using SurgeonApp.Common.Constants;

namespace SurgeonApp.Common.Managers
{
    public class DownloadManager : ManagerBase<DownloadManager>, IDownloadManager
    {
        /// <summary>
        /// Static, so every instance shares it; it guards only the lazy load in downloadedAssets,
        /// while reads and writes of the list and of downloads run without it.
        /// </summary>
        private static object locker = new object();

        private List<DownloadedAssetItem> _downloadedAssets;

		readonly IDownloadRepository repository;

		/// <summary>
		/// The first access loads records through GetDownloads and blocks until the repository
		/// answers; later accesses return that same list, which UpdateOrAddDownloadedItemAsync and
		/// DeleteDownloadedItem keep matched to the repository.
		/// </summary>
		private List<DownloadedAssetItem> downloadedAssets
		{
			get 
			{ 
				lock (locker) 
				{ 
					if (_downloadedAssets == null)
						_downloadedAssets = GetDownloads();
					return _downloadedAssets;
				} 
			}
		}

        readonly Dictionary<string, DownloadHelper> downloads = new Dictionary<string, DownloadHelper>();
		readonly ILocalFileSystem localFileSystem;

		/// <summary>
		/// The status filter string goes to the repository unchanged. The query runs on the thread
		/// pool and the caller blocks on Result, so a repository failure surfaces here wrapped in
		/// an AggregateException. The cast requires the repository's result to be a List.
		/// </summary>
		private List<DownloadedAssetItem> GetDownloads(string downloadStatus = "1,2,3,4")
        {
            return (List<DownloadedAssetItem>)Task.Run(async () => await repository.DownloadedAssets(downloadStatus).ConfigureAwait(false)).Result;
        }

        public DownloadManager()
        {
			localFileSystem = ServiceLocator.Current.GetInstance<ILocalFileSystem>();
			repository = new DownloadRepository();
        }

		public Task DownloadAssetAsync(IDownloadable assetItem, ViewType viewType, IProgress<DownloadProgress> progessReporter = null, bool cache = false)
		{
			// The token comes from a new source that nothing else holds, so it is never cancelled.
			// Downloads started through this overload stop only through a helper state change, as
			// in CancelDownload or StopAllDownloads.
			return DownloadAssetAsync(assetItem, viewType, new CancellationTokenSource().Token, progessReporter, cache);
		}

        #region DownloadManager iface

        public async Task DownloadAssetAsync(IDownloadable assetItem, ViewType viewType, CancellationToken token, IProgress<DownloadProgress> progessReporter = null, bool cache = false)
        {
            try
            {
                token.ThrowIfCancellationRequested();

                // A record that is Cached and whose hash equals the asset's hash is promoted to
                // Downloaded with no transfer. A Cached record with a different hash falls through
                // to a normal download.
                var existing = GetDownloadedItem(assetItem.Id);
                if (existing != null && existing.DownloadStatus == DownloadStatus.Cached && existing.Hash == assetItem.Hash)
                {
                    existing.DownloadStatus = DownloadStatus.Downloaded;
                    // existing is the list's own object, so the in-memory copy step inside does
                    // nothing new; the call mainly saves the record to the repository.
                    await UpdateOrAddDownloadedItemAsync(existing).ConfigureAwait(false);
                    ManagerBase<NotificationManager>.Shared.OnAssetDownloadStatusChanged(new ResourceStatusChangedEventArgs { Id = assetItem.Id, Item = assetItem, DownloadStatus = DownloadStatus.Downloaded });
                    return;
                }

                DownloadHelper helper;
                // Check for existing DownloadHelper
                if (!downloads.TryGetValue(assetItem.Id, out helper))
                {
                    helper = CreateHelper(assetItem, viewType, token, cache, progessReporter);
                    downloads.Add(assetItem.Id, helper);
                }
                else
                {
                    // A helper that is still caching is switched to a full download in place, and
                    // the StartDownload call below runs on it again. A helper already Downloading
                    // is reused as it is. Any other state, such as finished, errored or canceled,
                    // is disposed and replaced by a helper built with this call's token and
                    // reporter.
                    if (helper.State == ResourceDownloadHelper.DownloadState.Caching)
                    {
                        helper.State = ResourceDownloadHelper.DownloadState.Downloading;
                        helper.Caching = false;
                    }
                    else if (helper.State != ResourceDownloadHelper.DownloadState.Downloading)
                    {
                        helper.Dispose();
                        helper = CreateHelper(assetItem, viewType, token, cache, progessReporter);
                        downloads[assetItem.Id] = helper;
                    }
                }

                // Start Download
                await helper.StartDownload().ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Both catches report a 0/0 progress that carries a flag, then swallow the
                // exception, so the returned task completes normally even when the download
                // failed.
                ManagerBase<LogManager>.Shared.Log("Download operation was canceled");
                progessReporter?.Report(new DownloadProgress(assetItem.Id, 0, 0) { WasCanceled = true });
            }
            catch (Exception )
            {
                progessReporter?.Report(new DownloadProgress(assetItem.Id, 0, 0) { WasError = true });
            }
        }

		public async Task DeleteAssetAsync(IDownloadable assetItem, ViewType viewType, CancellationToken token = default, IProgress<DownloadProgress> progessReporter = null, bool sendAnalytic = true)
        {
            try
            {
                token.ThrowIfCancellationRequested();

                // 50% is reported once the lookup returns, whether or not a file was found.
                var file = await FileSystem.Current.GetFileFromPathAsync(assetItem.LocalUrl).ConfigureAwait(false);
                progessReporter?.Report(new DownloadProgress(assetItem.Id, 50, 100));  // 50% done source file found

                    
				if (file != null)
				{
					var task = file.DeleteAsync(token);
					await task.ConfigureAwait(false);

					if (!(task.IsCanceled || task.IsFaulted) || !token.IsCancellationRequested && task.IsCanceled || task.IsFaulted)
					{
						// remove it from our schedule
						await DeleteDownloadedItem(assetItem.Id).ConfigureAwait(false);
					}
				}
				else	// if there's nothing there, but we have the item, delete it
				{
					await DeleteDownloadedItem(assetItem.Id).ConfigureAwait(false);
				}

					// 100 % done and deleted and no longer on file
				progessReporter?.Report(new DownloadProgress(assetItem.Id, 100, 100));
                    
				// Unknown is the status announced after removal. sendAnalytic lets callers
				// suppress the delete event: CreateHelper passes false on cancel and true for
				// failed cached downloads.
				ManagerBase<NotificationManager>.Shared.OnAssetDownloadStatusChanged(new ResourceStatusChangedEventArgs { Id = assetItem.Id, Item = assetItem, DownloadStatus = DownloadStatus.Unknown });
				if ((assetItem is IAnalyticsResourceAsset) && sendAnalytic)
					ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(viewType), Strings.AnalyticsActionDelete, Strings.LabelForAssetDetails(assetItem as IAnalyticsResourceAsset));
            }
            catch (OperationCanceledException )
            {
                progessReporter?.Report(new DownloadProgress(assetItem.Id, 0, 0) { WasCanceled = true });
            }
            catch (Exception )
            {
                progessReporter?.Report(new DownloadProgress(assetItem.Id, 0, 0) { WasError = true } );
            }
        }

        /// <summary>
        /// Returns false as soon as one file fails to delete, and stops processing the rest. With
        /// markObsolete false, the files are deleted but not marked obsolete.
        /// </summary>
        public async Task<bool> DeleteAssetFilesAsync(IList<IDownloadedItem> assets, ViewType viewType, bool markObsolete = true)
        {
            // success holds the result of the most recent DeleteFile. An exception anywhere is
            // swallowed and the current value is returned, so a throw before any failed delete
            // still yields true.
            bool success = true;
            try
            {
                var tasks = new List<Task>();
				// archived downloaded assets
                foreach (var asset in assets)
                {
                    success = localFileSystem.DeleteFile(asset.LocalUrl);
                    if (!success)
						break;
                    if (!markObsolete)
						continue;
						
                    // Each obsolete mark runs on its own task and all of them are awaited together
                    // below. After a break, the marks already queued for earlier assets still
                    // complete.
                    tasks.Add(Task.Run(() => UpdateOrAddDownloadedItemAsync(asset, DownloadStatus.Obsolete)));

                    if (asset is IAnalyticsResourceAsset)
                        ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(viewType), Strings.AnalyticsActionDelete, Strings.LabelForAssetDetails(asset as IAnalyticsResourceAsset));
                }
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
            catch (Exception )
            {
            }
            return success;
        }

        public async Task ClearDownloadStatus(IDownloadedItem asset, ViewType viewType)
        {
            // Single-asset form of ClearDownloadStatusForAssets.
            await ClearDownloadStatusForAssets(new List<IDownloadedItem> { asset }, viewType);
        }

		public async Task ClearDownloadStatusForAssets(IList<IDownloadedItem> assets, ViewType viewType)
        {
            try
            {
                // For each asset, the record is removed from memory, any active helper is set to
                // Canceled and dropped, the saved record is deleted, and Unknown is announced. An
                // exception skips the remaining assets silently.
                foreach ( var asset in assets)
                {
					// effectively deletes it from our list of downloads
					var tempItem = GetDownloadedItem(asset.Id);
					if (tempItem != null) {
						downloadedAssets.Remove (tempItem);
					}

					// Stays empty when no helper is active. Otherwise it records the state the
					// helper was in, for example "Cleared_Downloading", for the analytics label.
					string description = String.Empty;
					DownloadHelper helper;
					if (downloads.TryGetValue(asset.Id, out helper))
					{
						description = String.Format ("Cleared_{0}", helper.State.ToString ());
						helper.State = ResourceDownloadHelper.DownloadState.Canceled;
						downloads.Remove(asset.Id);
					}
						
					await DeleteDownloadedItem(asset.Id);
                    ManagerBase<NotificationManager>.Shared.OnAssetDownloadStatusChanged(new ResourceStatusChangedEventArgs { Id = asset.Id, Item = asset, DownloadStatus = DownloadStatus.Unknown});

                    if (asset is IAnalyticsResourceAsset)
                        ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(viewType), Strings.AnalyticsActionClear, Strings.LabelForAssetDetails(asset as IAnalyticsResourceAsset, description));
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Precedence: null id gives Unknown, then an active helper's state, then the saved record.
        /// A record whose hash matches returns its stored status, one with a different hash gives
        /// Obsolete, and no record gives Unknown.
        /// </summary>
        public Lorlatro.Common.Helpers.DownloadStatus DownloadStatusForAsset(string id, string hash)
        {
            DownloadStatus retVal = DownloadStatus.Unknown;
			if (id == null)
				return retVal;

			// see if it's currently in our active download list...if so, return the status
            DownloadHelper helper;
            if (downloads.TryGetValue(id, out helper))
			{
                switch (helper.State)
                {
                    case ResourceDownloadHelper.DownloadState.Errored:
                        return DownloadStatus.Errored;
                    case ResourceDownloadHelper.DownloadState.Downloading:
                        return DownloadStatus.Downloading;
                    case ResourceDownloadHelper.DownloadState.Caching:
                        return DownloadStatus.Caching;
                    case ResourceDownloadHelper.DownloadState.Canceled:
                        return DownloadStatus.Canceled;
                    case ResourceDownloadHelper.DownloadState.Downloaded:   
                        return DownloadStatus.Downloaded;
                    case ResourceDownloadHelper.DownloadState.Cached:
                        return DownloadStatus.Cached;
                    default:
                        return retVal;
                }
            }

			// if it's not, see if we have a record of ever downloading it
            var item = GetDownloadedItem(id);
            if (item != null)
            {
				// and if so, is it still the right version?
				if (item.Hash == hash)
				{
					// if so, return the status
					return item.DownloadStatus;
				}
				else 
				{
					// if not, mark it obsolete
					retVal = DownloadStatus.Obsolete;
				}
            }

            // if none of the above, return the default value
            return retVal;
        }

        /// <summary>
        /// Only active helpers are affected; an unknown id is ignored.
        /// </summary>
        public void SetAssetProgressListener(string id, IProgress<DownloadProgress> progessReporter)
        {
            DownloadHelper helper;
            if (downloads.TryGetValue(id, out helper))
                helper.ProgressReporter = progessReporter;
        }

        /// <summary>
        /// The StateChanged handler calls this on Canceled, Downloaded and Cached, so those helpers
        /// leave the dictionary. Later status lookups for that id then come from the saved record.
        /// </summary>
        public void Finish(string downloadId)
        {
            if (string.IsNullOrWhiteSpace(downloadId)) {
                return;
            }

            DownloadHelper helper;
            if (!downloads.TryGetValue(downloadId, out helper)) {
                return;
            }
                
            helper.Cancel();
            helper.Dispose();
            downloads.Remove(downloadId);
        }

        /// <summary>
        /// Only the helper's State is set here. Cleanup, meaning Finish and removal of the record
        /// and file, belongs to the Canceled branch of the handler in CreateHelper. An id with no
        /// active helper is ignored.
        /// </summary>
        public void CancelDownload(string id, ViewType viewType)
        {
            DownloadHelper helper;
            if (downloads.TryGetValue(id, out helper))
            {
                ManagerBase<LogManager>.Shared.Log($"cancelling download: {id} state: {helper.State}");
                helper.State = ResourceDownloadHelper.DownloadState.Canceled;
            }
        }

        public void RemoveProgressListenerForAsset(string id)
        {
            DownloadHelper helper;
            if (downloads.TryGetValue(id, out helper))
                helper.ProgressReporter = null;
        }
        #endregion

        /// <summary>
        /// Iterating a copy lets entries be removed from downloads while the loop runs. Helpers
        /// stay in the dictionary marked Errored, so DownloadStatusForAsset reports Errored, and a
        /// later DownloadAssetAsync disposes and replaces them. Errors are caught per helper so one
        /// failure does not stop the rest.
        /// </summary>
        public void StopAllDownloads()
        {
            var downloadsCopy = new Dictionary<string,DownloadHelper>(downloads);
            foreach (string key in downloadsCopy.Keys) {
				try
				{
	                var helper = downloadsCopy[key];
	                helper.Cancel ();
	                helper.State = ResourceDownloadHelper.DownloadState.Errored;
				}
				catch (Exception )
				{
				}
            }
        }
			
        public void RestartAllDownloads()
        {

        }


		public static readonly int BufferSize = 4096;

		/// <summary>
		/// Linear search by id; the first call also triggers the lazy load of records.
		/// </summary>
		DownloadedAssetItem GetDownloadedItem(string id)
		{
			return downloadedAssets.FirstOrDefault(a => a.Id == id);
		}

		/// <summary>
		/// Builds a fresh record stamped with the local time now, copying the asset's size, hash
		/// and id with the given status.
		/// </summary>
		async Task UpdateOrAddDownloadedItemAsync(IDownloadable asset, DownloadStatus downloadStatus)
		{
			var tempItem = new DownloadedAssetItem() { DateDownloaded = DateTime.Now, DownloadStatus = downloadStatus, FileSize = asset.FileSize, Hash = asset.Hash, Id = asset.Id };

            await UpdateOrAddDownloadedItemAsync(tempItem).ConfigureAwait(false);
        }

        /// <summary>
        /// The repository write happens first. The existing in-memory object is then updated field
        /// by field rather than replaced, so references obtained earlier from GetDownloadedItem
        /// stay current; a new id is appended instead.
        /// </summary>
        async Task UpdateOrAddDownloadedItemAsync(DownloadedAssetItem item)
        {
            await repository.AddAsync(item).ConfigureAwait(false);

            var toUpdate = GetDownloadedItem(item.Id);
            if (toUpdate != null)
            {
                toUpdate.DownloadStatus = item.DownloadStatus;
                toUpdate.DateDownloaded = item.DateDownloaded;
                toUpdate.FileSize = item.FileSize;
                toUpdate.Hash = item.Hash;
            }
            else
                downloadedAssets.Add(item);
        }


		/// <summary>
		/// The repository removal runs first. If it throws, the in-memory list is left unchanged
		/// and the error is swallowed.
		/// </summary>
		async Task DeleteDownloadedItem(string id)
		{
			try
			{
				await repository.RemoveAsync(id).ConfigureAwait(false);

				var item = GetDownloadedItem (id);
				if (item != null)
					downloadedAssets.Remove (item);

			}
			catch (Exception )
			{
			}
		}

        /// <summary>
        /// The handler closes over downloadItem, viewType and cached, so each helper reports
        /// against the asset and options it was created with, even after DownloadAssetAsync has
        /// switched it from caching to downloading.
        /// </summary>
        ResourceDownloadHelper CreateHelper(IDownloadable downloadItem, ViewType viewType, CancellationToken token, bool cached, IProgress<DownloadProgress> progessReporter = null)
        {
            ResourceDownloadHelper helper = new ResourceDownloadHelper(downloadItem, token, progessReporter);
            helper.Caching = cached;
            helper.StateChanged += async (sender, args) =>
            {
                ManagerBase<LogManager>.Shared.Log($"Download Status changed to: {helper.State}");

                switch (helper.State)
                {
                    case ResourceDownloadHelper.DownloadState.Downloading:
                    case ResourceDownloadHelper.DownloadState.Caching: {
                            var status = helper.State == ResourceDownloadHelper.DownloadState.Caching ? DownloadStatus.Caching : DownloadStatus.Downloading;
                            await UpdateOrAddDownloadedItemAsync(downloadItem, status).ConfigureAwait(false);
                            ManagerBase<NotificationManager>.Shared.OnAssetDownloadStatusChanged(new ResourceStatusChangedEventArgs { Id = downloadItem.Id, Item = downloadItem, DownloadStatus = status });
                        }
                        break;
                    // Finish removes the helper and the record is deleted. DeleteAssetAsync, with
                    // analytics suppressed, then deletes the partial file and announces Unknown;
                    // the cancel analytics event is sent separately after it.
                    case ResourceDownloadHelper.DownloadState.Canceled:
                        Finish(downloadItem.Id);
                        await DeleteDownloadedItem(downloadItem.Id).ConfigureAwait(false);
                        await DeleteAssetAsync(downloadItem, viewType, CancellationToken.None, null, false).ConfigureAwait(false);
                        if (downloadItem is IAnalyticsResourceAsset)
                            ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(viewType), Strings.AnalyticsActionCancel, Strings.LabelForAssetDetails(downloadItem as IAnalyticsResourceAsset));
                        break;

                    case ResourceDownloadHelper.DownloadState.Errored:
                        // The Errored record is saved, and the helper is not finished, so the
                        // dictionary keeps reporting Errored until the helper is replaced.
                        await UpdateOrAddDownloadedItemAsync(downloadItem, DownloadStatus.Errored).ConfigureAwait(false);
                        // For a download started as caching, the file is deleted too, which also
                        // removes the record that was just written.
                        if (cached)
                        {
                            await DeleteAssetAsync(downloadItem, viewType, CancellationToken.None, null, true).ConfigureAwait(false);
                        }
                        // State is read again after the awaits: if the helper has moved to
                        // Canceled by then, Unknown is announced instead of Errored.
                        ManagerBase<NotificationManager>.Shared.OnAssetDownloadStatusChanged(new ResourceStatusChangedEventArgs { Id = downloadItem.Id, Item = downloadItem, DownloadStatus = helper.State == ResourceDownloadHelper.DownloadState.Canceled ? DownloadStatus.Unknown : DownloadStatus.Errored });

                        if (downloadItem is IAnalyticsResourceAsset)
                            ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(viewType), Strings.ActionForFailure(Strings.AnalyticsActionDownload), Strings.LabelForFailureMessage(Strings.AnalyticsActionDownload, Strings.LabelForAssetDetails(downloadItem as IAnalyticsResourceAsset,String.Format(", Cached:{0}",cached))));
                        break;

                    case ResourceDownloadHelper.DownloadState.Downloaded:
                    case ResourceDownloadHelper.DownloadState.Cached: {
                            var status = helper.State == ResourceDownloadHelper.DownloadState.Cached ? DownloadStatus.Cached : DownloadStatus.Downloaded;
                            // The record is written before Finish removes the helper, so a status
                            // query right after completion still finds Downloaded or Cached
                            // through the saved record.
                            await UpdateOrAddDownloadedItemAsync(downloadItem, status).ConfigureAwait(false);
                            Finish(downloadItem.Id);
                            ManagerBase<NotificationManager>.Shared.OnAssetDownloadStatusChanged(new ResourceStatusChangedEventArgs { Id = downloadItem.Id, Item = downloadItem, DownloadStatus = status });

                            if (downloadItem is IAnalyticsResourceAsset)
								ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(viewType), Strings.AnalyticsActionDownload, Strings.LabelForAssetDetails(downloadItem as IAnalyticsResourceAsset, String.Format(", Cached:{0}", cached)));
                        }
                        break;
                }
            };
            return helper;
        }
    }
}
