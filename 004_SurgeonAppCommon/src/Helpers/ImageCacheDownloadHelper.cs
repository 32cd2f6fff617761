/*
 * Reuses DownloadHelper for cached images: the file name doubles as the download id,
 * cacheFolderPath becomes the subfolder, and the token defaults to none.
 */
using System;
using System.Threading;
using Lorlatro.Common.Helpers;

namespace SurgeonApp.Common.Helpers
{
    public class ImageCacheDownloadHelper : DownloadHelper
    {
        public ImageCacheDownloadHelper(string url, string cacheFolderPath, string fileName, string fileType, CancellationToken token = default(CancellationToken), IProgress<DownloadProgress> progessReporter = null)
           : base(fileName, url, cacheFolderPath, fileName, fileType, token, progessReporter)
        {
        }
    }
}
