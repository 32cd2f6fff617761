using System.IO;
using SQLite;

namespace Lorlatro.Common.Models
{
    /// <summary>
    /// The IDownloadable members that the downloads table has no column for: the file name comes
    /// from the stored local path; file type and stream url are kept only in memory.
    /// </summary>
    public partial class DownloadedAssetItem
    {
        [Ignore]
        public string FileName => string.IsNullOrEmpty(LocalUrl) ? null : Path.GetFileName(LocalUrl);

        [Ignore]
        public string FileType { get; set; }

        [Ignore]
        public string StreamUrl { get; set; }
    }
}
