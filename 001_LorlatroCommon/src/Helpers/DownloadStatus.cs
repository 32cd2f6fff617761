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

        Extracting = 10,

        FileNotFound = 11,

        InProgress = 12,

        LatestUpdateDownloaded = 13,

        NotEnoughSpace = 14,

        Queued = 15,

        ServerReady = 16,

        Undefined = 17,

        WAITING = 18

	}
}
