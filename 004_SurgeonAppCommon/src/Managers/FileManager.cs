/*
 * Resolves a URL to a local file path: it returns a copy already in the folder for the requested
 * location type if that copy is younger than seven days, and otherwise downloads it there. Each
 * download runs through a DownloadHelper kept in a static map keyed by URL, so concurrent requests
 * for one URL share a single helper until it finishes and its entry is removed. A canceled or
 * errored download yields null instead of a path. Other members list the cache and documents
 * folders, create a download subfolder and add an access token to a resource URL.
 */
namespace SurgeonApp.Common.Managers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Lorlatro.Common.Interfaces;
    using PCLStorage;
    using SurgeonApp.Common.Helpers;

    using CommonServiceLocator;

    public class FileManager : ManagerBase<FileManager>, IFileManager
    {
        /// <summary>
        /// Static, so one lock serves every FileManager instance; it guards every read and write of
        /// currentDownloadTaks.
        /// </summary>
        private static object locker = new object();

        private static Dictionary<string, Task> downloadTasks = new Dictionary<string, Task>();

        /// <summary>
        /// Maps a URL to the helper downloading it; shared by all instances, so two managers asking
        /// for the same URL get the same helper.
        /// </summary>
        static readonly Dictionary<string, DownloadHelper> currentDownloadTaks = new Dictionary<string, DownloadHelper>();

        private readonly ILocalFileSystem localFileSystem;

        public string AuthorizationKey { get; private set; }

        /// <summary>
        /// Resolves the file system dependency through the service locator.
        /// </summary>
        public FileManager()
            : this(ServiceLocator.Current.GetInstance<ILocalFileSystem>())
        {
        }

        public FileManager(ILocalFileSystem localFileSystem)
        {
            this.localFileSystem = localFileSystem;
        }

        public string Get(string url, CancellationToken token = default(CancellationToken))
        {
            // Runs GetAsync on the thread pool and blocks on Result, so a failure reaches the
            // caller wrapped in an AggregateException.
            return Task.Run(async () => { return await this.GetAsync(url, token); }).Result;
        }

        public async Task<string> GetAsync(string url, CancellationToken token = default(CancellationToken))
        {
            return await this.Get(url, false, "cache", token);
        }

        public async Task<string> Get(string url, bool secure, string type = "cache", CancellationToken token = default(CancellationToken))
        {
            // Callers that don't choose a file name get one from device.HashOfUrl, stored under
            // the location type they pass.
            return await this.Get(url, this.device.HashOfUrl(url), secure, type, token);
        }

        public async Task<string> Get(string url, string fileName, bool secure = false, string type = "cache", CancellationToken token = default(CancellationToken))
        {
            // An empty or null location for the type throws before any file access.
            if (string.IsNullOrEmpty(this.device.LocationForType(type)))
            {
                throw new Exception("Save location is required");
            }

            var folderPath = this.device.LocationForType(type);

            var fullPath = Path.Combine(folderPath, fileName);

            // A null result means there is no local copy, so the method falls through to the
            // download.
            var currentFile = await FileSystem.Current.GetFileFromPathAsync(fullPath);
            if (currentFile != null)
            {
                // The copy is reused only if the time from FileInfo is within the last seven days;
                // one from ten days ago is downloaded again to the same path.
                if (this.localFileSystem.FileInfo(fullPath) > DateTime.Now.AddDays(-7))
                {
                    return currentFile.Path;
                }
            }

            // Returns the in-flight helper if one exists for this URL, so a second caller awaits
            // the first caller's download.
            var downloadTask = this.CreateDownloadTask(url, folderPath, fileName, token);

            await downloadTask.StartDownload();

            // Removing the entry lets the next call start a new helper; when several callers share
            // a helper each removes it, and later removals find no key and do nothing.
            this.RemoveTask(url);

            // A failed or canceled download may leave a partial file; deleting it keeps the next
            // call from treating it as a cached copy, and no path is returned.
            if (downloadTask.State == DownloadHelper.DownloadState.Canceled || downloadTask.State == DownloadHelper.DownloadState.Errored)
            {
                if (this.localFileSystem.Exists(fullPath))
                {
                    this.localFileSystem.DeleteFile(fullPath);
                }

                return null;
            }

            return fullPath;
        }

        public async Task<bool> Put(string url, string type)
        {
            return true;
        }

        public async Task<string> CachedFile(string url)
        {
            return "asdf";
        }

        public async Task<string> DownloadedFile(string url)
        {
            return "asdf";
        }

        public async Task<IEnumerable<string>> Cache()
        {
            // Returns bare file names, not full paths, of the device cache folder.
            var folder = await FileSystem.Current.GetFolderFromPathAsync(this.device.CachePath);
            return (await folder.GetFilesAsync()).Select(f => f.Name);
        }

        public async Task<IEnumerable<string>> Downloads()
        {
            var folder = await FileSystem.Current.GetFolderFromPathAsync(this.device.DocumentsPath);
            return (await folder.GetFilesAsync()).Select(f => f.Name);
        }

        private DownloadHelper CreateDownloadTask(string url, string folder, string fileName, CancellationToken token)
        {
            lock (locker)
            {
            	DownloadHelper task;
            	if (currentDownloadTaks.TryGetValue(url, out task))
            	{
            		if (task.State == DownloadHelper.DownloadState.Errored || task.State == DownloadHelper.DownloadState.Downloaded || task.State == DownloadHelper.DownloadState.Canceled)
            		{
            			// The entry holds a finished helper, so it is replaced; the nested lock in
            			// RemoveTask is allowed because C# locks are re-entrant on the same
            			// thread.
            			this.RemoveTask(url);
            		}
            		else
            		{
            			return task;
            		}
            	}
            
            	// Keyed by URL alone, so the folder and file name of the caller who creates the
            	// helper are the ones used.
            	task = new ImageCacheDownloadHelper(url, folder, fileName, "FILE_TYPE", token);
            
            	currentDownloadTaks.Add(url, task);
            
            	return task;
            }
        }

        private void RemoveTask(string url)
        {
            lock (locker)
            {
            	currentDownloadTaks.Remove(url);
            }
        }

        private async Task SetupDownload(string baseFolder, string subFolder)
        {
            try
            {
                // OpenIfExists reuses an existing subfolder instead of failing; any error is
                // reported and then rethrown.
                var folder = await (await FileSystem.Current.GetFolderFromPathAsync(baseFolder).ConfigureAwait(false)).CreateFolderAsync(subFolder, CreationCollisionOption.OpenIfExists).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                LogManager.Shared.Report(e);
                throw;
            }
        }

        private string GetStreamPathFromUrl(string resourceUrl)
        {
            string token = string.Format("access_token={0}", this.AuthorizationKey);

            var builder = new UriBuilder(resourceUrl);

            // UriBuilder.Query includes the leading '?', so a length over 1 means real parameters
            // exist; for a query "?a=1" the result becomes "a=1&access_token=KEY".
            if (builder.Query != null && builder.Query.Length > 1)
            {
                builder.Query = builder.Query.Substring(1) + "&" + token;
            }
            else
            {
                builder.Query = token;
            }

            return builder.ToString();
        }
    }
}
