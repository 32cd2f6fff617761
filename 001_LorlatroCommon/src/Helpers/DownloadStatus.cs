namespace Lorlatro.Common.Helpers
{
	public enum DownloadStatus
	{
		/// <summary>
		/// Values are persisted as integers and used in the "1,3,4" filter of IDownloadRepository;
		/// do not renumber.
		/// </summary>
		Unknown = 0,

		Downloaded = 1,

		Cached = 2,

		Errored = 3,

		Obsolete = 4,

		Downloading = 5,

        Caching = 6,

        Canceled = 7,

        Paused = 8,

        Downloadable = 9,

        // The detail screen's names for a temporary copy: being fetched, and ready on the device.
        Extracting = Caching,

        FileNotFound = 11,

        InProgress = 12,

        LatestUpdateDownloaded = 13,

        NotEnoughSpace = 14,

        Queued = 15,

        ServerReady = Cached,

        Undefined = 17,

        WAITING = 18

	}
}
