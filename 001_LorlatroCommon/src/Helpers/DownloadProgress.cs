/*
 * Mutable progress record for one download, identified by an id and tracking received bytes
 * against total bytes. It comes with a generic EventArgs wrapper for passing any payload through
 * events.
 */
using System;
using Lorlatro.Common.Interfaces;

namespace Lorlatro.Common.Helpers
{
    public class DownloadProgress
    {
        public DownloadProgress(string downloadId)
        {
            this.DownloadId = downloadId;
        }

        public DownloadProgress(string downloadId, int bytesReceived, int totalBytes) : this(downloadId)
        {
            this.BytesReceived = bytesReceived;
            this.TotalBytes = totalBytes;
        }

        public string DownloadId { get; set; }
        public long TotalBytes { get; set; }
        public long BytesReceived { get; set; }

        public float PercentComplete
        {
            // A fraction from 0 to 1, not a percentage: 512 of 2048 gives 0.25. With TotalBytes 0,
            // float division gives NaN or infinity.
            get { return this.BytesReceived / (float)this.TotalBytes; }
        }

        public bool IsFinished
        {
            // Exact equality, so a record built with only an id (both counts 0) reads as finished.
            get { return this.BytesReceived == this.TotalBytes; }
        }

        public bool WasCanceled { get; set; }
        public bool WasError { get; set; }

        public IDownloadable Item { get; set; }

        public DownloadProgress UpdateBytesReceived(long bytesReceived)
        {
			this.BytesReceived = bytesReceived;
            // Returns the same instance so updates can be chained or passed on.
            return this;
        }
    }

    public class EventArgs<T> : EventArgs
    {
        private readonly T p_EventData;
        public EventArgs(T data)
        {
            p_EventData = data;
        }

        public T Data
        {
            get { return p_EventData; }
        }
    }
}
