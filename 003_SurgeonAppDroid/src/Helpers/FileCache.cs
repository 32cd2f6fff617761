/*
 * Downloads remote files into a device-specific folder and returns their local paths. Every public
 * overload ends in DownloadAsync(url, fileName, secure, type). That method returns an existing
 * file at once; otherwise it starts or joins a WebClient download through
 * createAndStartDownloadTask. The static downloadTasks map, guarded by locker, holds the running
 * download for each file path. Concurrent requests for one path therefore share a single transfer,
 * and a file still being written is not returned as cached.
 */
using System;
using PCLStorage;
using System.Threading.Tasks;
using System.IO;
using System.Net;
using System.Collections.Generic;
using CommonServiceLocator;
using System.Net.Http;
using Plugin.Connectivity;
using Lorlatro.Common.Interfaces;

namespace SurgeonApp.Droid.Helpers
{
    public class FileCache
    {
        static FileCache fileCache;

        /// <summary>
        /// Holds only the last token read by AuthorizationKey.
        /// </summary>
        string authorizationKey;

        private static Object locker = new Object();

        /// <summary>
        /// Keyed by the full local file path; an entry exists while its download runs and is
        /// removed in DownloadAsync's finally block.
        /// </summary>
        private static Dictionary<string, Task> downloadTasks = new Dictionary<string, Task>();

        /// <summary>
        /// The token is read again on every access, so a new sign-in's token is used.
        /// </summary>
        private string AuthorizationKey
        {
            get
            {
                var apiParams = ServiceLocator.Current.GetInstance<IApiParameters>();
                authorizationKey = apiParams.Get().AuthenticationToken;

                return authorizationKey;
            }
        }

        public static FileCache Current
        {
            get
            {
                return fileCache ?? (fileCache = new FileCache());
            }
        }

        private IDevice _device;

        private IDevice device
        {
            get
            {
                if (_device == null)
                {
                    _device = ServiceLocator.Current.GetInstance<IDevice>();
                }
                return _device;
            }
        }

        /// <summary>
        /// Blocks until the download ends, so callers run it off the UI thread, as
        /// BitmapDownloaderTask does. Exceptions surface wrapped in AggregateException from Result.
        /// </summary>
        public string Download(string url)
        {
            return Task.Run(async () => { return await DownloadAsync(url); }).Result;
        }

        public string Download(string url, string fileName, bool secure = false, string type = "cache")
        {
            return Task.Run(async () => { return await DownloadAsync(url, fileName, secure, type); }).Result;
        }

        public async Task<string> DownloadAsync(string url)
        {
            return await DownloadAsync(url, false, "cache");
        }

        public async Task<string> DownloadAsync(string url, bool secure, string type)
        {
            if (string.IsNullOrEmpty(this.device.LocationForType(type)))
            {
                throw new Exception("Save location is required");
            }

            // The file name comes from IDevice.HashOfUrl, so repeated requests for one URL look
            // for the same file.
            var filename = this.device.HashOfUrl(url);

            return await DownloadAsync(url, filename, secure, type);
        }

        /// <summary>
        /// Returns the filePath to the cached content on success, otherwise null
        /// </summary>
        /// <param name="url">URI.</param>
        /// <param name="fileName">File name.</param>
        /// <param name="secure">If set to <c>true</c> secure.</param>
        /// <param name="type">Type.</param>
        public async Task<string> DownloadAsync(string url, string fileName, bool secure = false, string type = "cache")
        {
            // Thrown before the try block, so a missing location reaches the caller as an
            // exception and not as null or empty.
            if (string.IsNullOrEmpty(this.device.LocationForType(type)))
            {
                throw new Exception("Save location is required");
            }

            try
            {
                var filePath = Path.Combine(this.device.LocationForType(type), fileName);

                bool cached;
                lock (locker)
                {
                    // A path with a registered download may hold a partial file, so it counts as
                    // cached only when no download entry exists.
                    cached = !downloadTasks.ContainsKey(filePath) && File.Exists(filePath);
                }

                // An existing file is returned without checking its age, unless its download is
                // still running.
                if (cached)
                {
                    return filePath;
                }

                // Offline with no file gives null, and a caught error gives string.Empty, so
                // callers test with IsNullOrEmpty.
                if (CrossConnectivity.Current.IsConnected)
                {
                    // The target folder is created first; CreateDirectory does nothing when it
                    // already exists.
                    Directory.CreateDirectory(new FileInfo(filePath).Directory.FullName);

                    var downloadTask = createAndStartDownloadTask(url, filePath, secure);
                    try
                    {
                        await downloadTask;
                    }
                    finally
                    {
                        // Every caller awaiting a shared task runs this, and removing a missing
                        // key is harmless; later requests then see the file as cached.
                        removeTask(filePath);

                        // A faulted or cancelled task throws at the await above, and this cleanup
                        // still runs on that path before the exception escapes.
                        if (downloadTask.IsCanceled || downloadTask.IsFaulted)
                        {
                            if (File.Exists(filePath))
                            {
                                File.Delete(filePath);
                            }
                        }
                    }

                    return filePath;
                }

                return null;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                return string.Empty;
            }
        }

        private Task createAndStartDownloadTask(string url, string filePath, bool secure = false)
        {
            lock (locker)
            {
                Task task;
                // A finished entry is dropped and replaced by a new download, while a running one
                // is returned so the caller awaits the same transfer.
                if (downloadTasks.TryGetValue(filePath, out task))
                {
                    if (task.IsFaulted || task.IsCompleted || task.IsCanceled)
                    {
                        removeTask(filePath);
                    }

                    else
                    {
                        return task;
                    }
                }

                var webClient = new WebClient();

                if (secure == true)
                {
                    webClient.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + AuthorizationKey);
                }

                // Added under the same lock as the lookup above, so two callers cannot both start
                // a download for one path.
                downloadTasks.Add(filePath, task = webClient.DownloadFileTaskAsync(url, filePath));

                return task;
            }
        }

        private void removeTask(string fileName)
        {
            lock (locker)
            {
                downloadTasks.Remove(fileName);
            }
        }

        private string GetStreamPathFromUrl(string resourceUrl)
        {
            var token = string.Format("access_token={0}", AuthorizationKey);

            var uri = new UriBuilder(resourceUrl);
            if (uri.Query != null && uri.Query.Length > 1)
                uri.Query = uri.Query.Substring(1) + "&" + token;
            else
                uri.Query = token;

            return uri.ToString();
        }
    }
}
