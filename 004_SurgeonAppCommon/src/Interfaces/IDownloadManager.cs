using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SurgeonApp.Common.Interfaces
{
    /// <summary>
    /// Manages the downloads of asset items from the application
    /// </summary>
    public interface IDownloadManager
    {

        /// <summary>
        /// The form without a token, so the download cannot be cancelled through a token;
        /// cancelling by id goes through CancelDownload. Passing cache as true keeps the asset as
        /// cached content.
        /// </summary>
        Task DownloadAssetAsync(IDownloadable asssetItem, ViewType viewType, IProgress<DownloadProgress> progessReporter = null, bool cache = false);

        /// <summary>
        /// Initiates a request to download a given asset item
        /// </summary>
        /// <param name="asssetItem">the asset item to download</param>
        /// <param name="viewType">the ViewType for background handling</param>
        /// <param name="token">the token to use to cancel a request</param>
        /// <param name="progessReporter">progress reporter for updating delegates</param>
        /// <param name="cache">true if the asset should be cached else false</param>
        Task DownloadAssetAsync(IDownloadable asssetItem, ViewType viewType, CancellationToken token, IProgress<DownloadProgress> progessReporter = null, bool cache = false);

        /// <summary>
        /// Deletes the downloaded asset item from the application. This does not call upload on the asset manager.
        /// </summary>
        /// <param name="asssetItem">the asset to delete</param>
        /// <param name="viewType">the ViewType for background handling</param>
        /// <param name="progessReporter">progess reporter for updating delegates</param>
        Task DeleteAssetAsync(IDownloadable asssetItem, ViewType viewType, CancellationToken token = default, IProgress<DownloadProgress> progessReporter = null, bool sendAnalytic = true);

        /// <summary>
        /// Deletes the downloaded asset items from the application. This does not call upload on the asset manager.
        /// </summary>
        /// <param name="assets">the assets to delete</param>
        /// <param name="viewType">the ViewType for background handling</param>
        /// <param name="markObsolete">true to mark the asset items as obsolete, false otherwise</param>
        Task<bool> DeleteAssetFilesAsync(IList<IDownloadedItem> assets, ViewType viewType, bool markObsolete = true);

        /// <summary>
        /// Clears the download status of the given asset items.
        /// </summary>
        /// <param name="assets">the assets whose download status is cleared</param>
        /// <param name="viewType">the ViewType for background handling</param>
        Task ClearDownloadStatusForAssets(IList<IDownloadedItem> assets, ViewType viewType);

        /// <summary>
        /// Sets the progress listener for an asset
        /// </summary>
        /// <param name="id">the id of the asset</param>
        /// <param name="progessReporter">the class that receives and handles the progress reporting info</param>
        void SetAssetProgressListener(string id, IProgress<DownloadProgress> progessReporter);

        /// <summary>
        /// Retrieves the download status for an asset item using the asset item's id and hash
        /// </summary>
        /// <param name="id">the Id for the asset item</param>
        /// <param name="hash">the hash for the asset item</param>
        /// <returns><see cref="DownloadStatus"/>enum of type DownloadStatus</returns>
        DownloadStatus DownloadStatusForAsset(string id, string hash);

        /// <summary>
        /// Cancels the asset request
        /// </summary>
        /// <param name="id">id of the asset</param>
        /// <param name="viewType">viewtype to notify</param>
        void CancelDownload(string id, ViewType viewType);


        /// <summary>
        /// Removes IProgress delegaet from progress reporter
        /// </summary>
        void RemoveProgressListenerForAsset(string id);

        /// <summary>
        /// Halts every download in progress; RestartAllDownloads is the call that resumes them.
        /// </summary>
        void StopAllDownloads();

        /// <summary>
        /// Resumes the downloads halted by StopAllDownloads.
        /// </summary>
        void RestartAllDownloads();
    }
}
