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

        Paused = 8

	}
}
