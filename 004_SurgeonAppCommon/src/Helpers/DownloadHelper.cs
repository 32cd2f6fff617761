/*
 * Downloads one URL into a file under a device folder chosen by file type, exposing progress
 * reports and a State with change events. StartDownload prepares the folder and runs DownloadItem
 * on a background task. DownloadItem takes one of four slots shared by all instances, then
 * OpenConnection fetches headers and a body stream, and ProccessStream copies that stream to disk.
 * State ends as Downloaded, Cached, Errored or Canceled, and WaitForComplete lets callers await
 * that outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;
using CommonServiceLocator;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Helpers;
using SurgeonApp.Common.Managers;
using PCLStorage;
using Lorlatro.Common.Extensions;

namespace SurgeonApp.Common.Helpers
{
    public class DownloadHelper : IDisposable
    {

        #region "Constructors"
        /// <summary>
        /// Static, so at most four DownloadItem bodies transfer at once across every instance and
        /// subclass; further ones wait until a finally block releases a slot.
        /// </summary>
        static SemaphoreSlim semaphore = new SemaphoreSlim(4, 4);
        /// <summary>
        /// Only stores settings; no network or file work happens before StartDownload. The device
        /// property's initializer runs before this body, so LocationForType can be called here.
        /// </summary>
        public DownloadHelper(string downloadId, string url, string subFolder, string fileName, string fileType, CancellationToken cancelToken, IProgress<DownloadProgress> progressReporter = null)
        {
            __apiClientParameters = ServiceLocator.Current.GetInstance<IApiParameters>();

            this.downloadId = downloadId;
            this.downloadUrl = url;
            this.cancelToken = cancelToken;
            this.baseFolder = device.LocationForType(fileType);
            this.subFolder = subFolder;
            this.fileName = fileName;

            if (progressReporter != null)
            {
                this.ProgressReporter = progressReporter;
            }
        }
        #endregion
        #region "Properties & Private Vars"
        IDevice device { get; } = ServiceLocator.Current.GetInstance<IDevice>();

        DownloadProgress progress;
        /// <summary>
        /// Built on first access from the current byte counts; OpenConnection's TotalBytes
        /// assignment creates it, and ProccessStream later reports through the backing field.
        /// </summary>
        protected DownloadProgress Progress
        {
            get
            {
                if (progress == null)
                {
                    progress = new DownloadProgress(downloadId)
                    {
                        BytesReceived = receivedBytes,
                        TotalBytes = totalBytes
                    };
                }
                return progress;
            }
            set
            {
                progress = value;
            }
        }

        public enum DownloadState { Stopped, Paused, Downloading, Caching, Canceled, Errored, Downloaded, Cached }
        IProgress<DownloadProgress> progressReporter;
        public IProgress<DownloadProgress> ProgressReporter
        {
            get
            {
                return progressReporter;
            }
            set
            {
                progressReporter = value;

            }
        }

        public Uri Uri { get; set; }
        public bool Caching { get; set; }
        DownloadState _state = DownloadState.Stopped;
        public DownloadState State
        {
            get
            {
                return _state;
            }
            // Assigning the current value does nothing, so StateChanged fires only on a real
            // transition, on whichever thread made it.
            set
            {
                if (State == value)
                {
                    return;
                }

                _state = value;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler StateChanged;

        CancellationToken cancelToken;
        public CancellationToken CancelToken { get { return cancelToken; } set { cancelToken = value; } }

        public static readonly int BufferSize = 4096;

        HttpClient _client;
        /// <summary>
        /// Built once per instance and given OAuth settings from IApiParameters.Get(), so every
        /// request of this helper shares one client.
        /// </summary>
        HttpClient client
        {
            get
            {
                if (_client == null)
                {
                    _client = new HttpClient();
                    // Add OAuth params
                    _client.OAuthConection(__apiClientParameters.Get());
                }
                return _client;
            }
        }

        Stream DownloadStream;
        Task downloadTask;
        HttpResponseMessage response;
        long totalBytes { get; set; }
        long receivedBytes { get; set; }
        string downloadId { get; set; }
        string downloadUrl { get; set; }
        string fileName { get; set; }
        string baseFolder { get; set; }
        string subFolder { get; set; }
        IApiParameters __apiClientParameters { get; }


        #endregion
        #region "Public Functions"
        /// <summary>
        /// Returns true when already finished, already running or newly launched, and false only
        /// when SetupDownload fails, with State set to Errored. True does not mean the file exists
        /// yet.
        /// </summary>
        public async Task<bool> StartDownload()
        {
            // Outside the try, so an already cancelled token throws to the caller instead of
            // producing Errored.
            cancelToken.ThrowIfCancellationRequested();
            try
            {
                // Stopped, Paused, Canceled and Errored fall through and start a new attempt; the
                // other states return without starting a second task.
                if (State == DownloadState.Downloaded || State == DownloadState.Downloading || State == DownloadState.Cached || State == DownloadState.Caching)
                {
                    return true;
                }

                State = Caching ? DownloadState.Caching : DownloadState.Downloading;
                if (downloadTask == null || downloadTask.IsCompleted)
                {
                    await SetupDownload().ConfigureAwait(false);
                    // StartNew with an async lambda yields a Task<Task>; Unwrap gives a task that
                    // finishes when DownloadItem does, which WaitForComplete awaits.
                    downloadTask = Task.Factory.StartNew(async () =>
                    {
                        await DownloadItem();
                    }, TaskCreationOptions.LongRunning).Unwrap();
                }
                return true;

            }
            catch (Exception)
            {
                State = DownloadState.Errored;
            }
            return false;
        }
        /// <summary>
        /// Creates subFolder under baseFolder, or opens it if it exists; failures are rethrown so
        /// StartDownload records Errored.
        /// </summary>
        private async Task SetupDownload()
        {
            try
            {
                var folder = await FileSystem.Current.GetFolderFromPathAsync(baseFolder).ConfigureAwait(false);

                if (!String.IsNullOrEmpty(subFolder))
                    await folder.CreateFolderAsync(subFolder, CreationCollisionOption.OpenIfExists).ConfigureAwait(false);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// DownloadItem catches its own exceptions, so after awaiting, the outcome is read from
        /// State.
        /// </summary>
        public async Task WaitForComplete()
        {
            if (State == DownloadState.Downloaded || State == DownloadState.Cached)
            {
                return;
            }
            await StartDownload();
            if (downloadTask != null)
            {
                await downloadTask;
            }

        }

        /// <summary>
        /// Never throws: the outcome becomes State, with timeouts and other failures as Errored and
        /// token cancellation as Canceled.
        /// </summary>
        private async Task DownloadItem()
        {
            try
            {
                await semaphore.WaitAsync();
                LogManager.Shared.Log($"Starting Downloading: {downloadId}");
                if (await OpenConnection().ConfigureAwait(false))
                {
                    if (await ProccessStream())
                    {
                        State = Caching ? DownloadState.Cached : DownloadState.Downloaded;
                    }
                    else
                    {
                        State = DownloadState.Errored;
                    }
                    LogManager.Shared.Log($"Finished Downloading: {State} {downloadId}");
                    return;
                }

                State = DownloadState.Errored;
                return;

            }
            catch (TimeoutException ex)
            {
                State = DownloadState.Errored;
                return;
            }
            catch (OperationCanceledException ex)
            {
                State = DownloadState.Canceled;
                return;
            }
            catch (Exception ex)
            {
                // Keeps a Canceled state already set rather than replacing it with Errored.
                if (State != DownloadState.Canceled)
                {
                    State = DownloadState.Errored;
                }
                return;
            }
            finally
            {
                // Clearing the stream and response makes a later attempt send a fresh request; the
                // semaphore slot is released whatever the outcome.
                DownloadStream?.Dispose();
                DownloadStream = null;
                response?.Dispose();
                response = null;
                semaphore.Release();
            }


        }

        /// <summary>
        /// Returns true with DownloadStream ready, false for a 404, or throws on timeout,
        /// cancellation or another HTTP failure for DownloadItem to classify.
        /// </summary>
        async Task<bool> OpenConnection()
        {
            LogManager.Shared.Log($"Opening Connection {downloadId}");
            Uri uri = null;
            try
            {
                State = Caching ? DownloadState.Caching : DownloadState.Downloading;
                if (DownloadStream != null && DownloadStream.CanRead)
                {
                    return true;
                }

                if (response != null && response.IsSuccessStatusCode)
                {
                    return true;
                }

                // The Uri property, when set, takes precedence over the constructor's URL string.
                uri = Uri ?? new Uri(downloadUrl);
                if (uri == null)
                {
                    State = DownloadState.Errored;
                    return false;
                }
                var request = new HttpRequestMessage(HttpMethod.Get, uri);
                var t = TimeSpan.FromSeconds(30);
                // ResponseHeadersRead completes once headers arrive, so ProccessStream streams the
                // body instead of it being buffered in memory.
                var headerTask = client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancelToken);

                // Headers must arrive within 30 seconds, otherwise a TimeoutException is thrown
                // and DownloadItem records Errored.
                if (await Task.WhenAny(headerTask, Task.Delay(t)).ConfigureAwait(false) != headerTask)
                {
                    throw new TimeoutException();
                }
                response = await headerTask;

                if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    State = DownloadState.Errored;
                    return false;
                }

                // Other non-success statuses throw HttpRequestException here, which ends as
                // Errored.
                response.EnsureSuccessStatusCode();
                // Without a Content-Length header this is 0, and the estimate header is tried
                // next; Int64.Parse throws if its first value is not a number.
                totalBytes = response?.Content?.Headers?.ContentLength ?? 0;

                if (totalBytes == 0)
                {
                    IEnumerable<string> values;
                    if (response?.Content?.Headers.TryGetValues("x-estimated-content-length", out values) == true)
                    {
                        totalBytes = Int64.Parse(values.First());
                    }
                }

                Progress.TotalBytes = totalBytes;

                var stream = await response.Content.ReadAsStreamAsync();
                DownloadStream = stream;
                return true;
            }
            catch (TimeoutException ex)
            {
                // Adds the requested address to the exception data before rethrowing.
                ex.Data["Url"] = uri.AbsoluteUri;
                throw;
            }
            catch (OperationCanceledException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Copies the body in BufferSize chunks into fileName, replacing any existing file, and
        /// returns true at end of stream; failures propagate.
        /// </summary>
        async Task<bool> ProccessStream()
        {
            byte[] buffer = new byte[BufferSize];
            bool isMoreToRead = true;

            float lastUpdatePercent = 0;
            float percent = 0;
            // Plain string concatenation, so this names the folder created in SetupDownload only
            // when baseFolder ends with a path separator.
            var folder = await FileSystem.Current.GetFolderFromPathAsync(baseFolder + subFolder).ConfigureAwait(false);
            var file = await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting).ConfigureAwait(false);


            LogManager.Shared.Log($"Starting Download of {downloadId}");
            using (var outputSteam = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
            {
                do
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        throw new OperationCanceledException();
                    }

                    var bytesRead = await DownloadStream.ReadAsync(buffer, 0, buffer.Length, cancelToken).ConfigureAwait(false);

                    if (bytesRead == 0)
                    {
                        isMoreToRead = false;
                        await Task.Yield();
                        break;
                    }

                    var trimmedBuffer = new byte[bytesRead];
                    buffer.ToList().CopyTo(0, trimmedBuffer, 0, bytesRead);

                    outputSteam.Write(buffer, 0, bytesRead);

                    receivedBytes += bytesRead;

                    // Becomes Infinity or NaN when totalBytes is 0, and the check below then skips
                    // every report.
                    percent = (float)receivedBytes / (float)totalBytes;

                    if (ProgressReporter != null)
                    {
                        // Reports once per five points of progress, then on every chunk from 99%.
                        // With totalBytes 100000, chunk one gives 4.1% and no report, chunk two
                        // 8.2% and a report, chunk three 12.3% stays under 13.2%, and chunk four
                        // 16.4% reports.
                        if (percent >= (lastUpdatePercent + .05f) || percent >= .99f)
                        {
                            if (!float.IsNaN(percent) && !float.IsInfinity(percent))
                            {
                                lastUpdatePercent = percent;

                                ProgressReporter?.Report(progress.UpdateBytesReceived(receivedBytes));
                            }

                        }
                    }
                } while (isMoreToRead);

                LogManager.Shared.Log($"Finshed Download of {downloadId}");
            }
            return true;
        }


        /// <summary>
        /// Disposes the stream, swallowing its errors, then the response and the client. It leaves
        /// State and the token untouched, so the final State comes from whatever exception
        /// DownloadItem then catches.
        /// </summary>
        public void Cancel()
        {
            try
            {
                DownloadStream?.Dispose();
            }
            catch (Exception)
            {
            }
            response?.Dispose();
            client?.Dispose();
        }

        #endregion

        /// <summary>
        /// Releases the same resources as Cancel but lets stream disposal errors propagate.
        /// </summary>
        public void Dispose()
        {
            DownloadStream?.Dispose();
            response?.Dispose();
            client?.Dispose();
        }
    }
}
