/*
 * Describes a file that can be fetched: identity, name, size, type, hash, stream and local
 * locations.
 */
namespace Lorlatro.Common.Interfaces
{
	public interface IDownloadable
	{
		#region properties

		string Id { get; }

		string FileName { get; }

		double FileSize { get; }

        string FileType { get; }

		string Hash { get; }
		string StreamUrl { get; }

		string LocalUrl { get; }

		#endregion properties
	}
}
