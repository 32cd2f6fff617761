/*
 * Converts numbers to display text. A size given in megabytes becomes a rounded size with a
 * binary-unit suffix. A DownloadStatus becomes a localized label from the IDevice registered with
 * the service locator.
 */
using System;
using System.Net.Http;

namespace Lorlatro.Common.Helpers
{
    public static class Converter
    {
        /// <summary>
        /// Suffixes are indexed by the power of 1024, so index 6, EB, is the largest unit this can
        /// label.
        /// </summary>
        static string[] SIZE_SUFFIXES = new string[] { "B", "KB", "MB", "GB", "TB", "PB", "EB" };
        public static string ToReadableFileSize(double fileSize)
        {
            if (fileSize <= 0)
                return "0 " + SIZE_SUFFIXES[0];
            double bytes = fileSize;
            // 1.048576 * 10^6 is 1048576, or 1024 squared, so the input is treated as binary
            // megabytes and turned into bytes. For example, 1.5 becomes 1572864, its log base 1024
            // floors to 2, 1572864 / 1024^2 rounds to 1.5, and the result is "1.5 MB".
            bytes = bytes* 1.048576 * Math.Pow(10, 6);
            double absoluteI = Math.Abs(bytes);
            int place = Convert.ToInt32(Math.Floor(Math.Log(absoluteI, 1024)));
            double num = Math.Round(absoluteI / Math.Pow(1024, place), 1);
            return (Math.Sign(bytes) * num).ToString() + " " + SIZE_SUFFIXES[place];
        }

        public static string StringForDownloadStatus(DownloadStatus downloadStatus)
        {
            var device = CommonServiceLocator.ServiceLocator.Current.GetInstance<Interfaces.IDevice>();
            string status = "";
            // A status with no case below leaves the result as the empty string instead of a
            // localized text.
            switch (downloadStatus)
            {
                case DownloadStatus.Downloaded:
                    {
                        status = device.GetString("DOWNLOADED");
                        break;
                    }
                case DownloadStatus.Errored:
                    {
                        status = device.GetString("DOWNLOAD_ERROR");
                        break;
                    }
                case DownloadStatus.Obsolete:
                    {
                        status = device.GetString("OUT_DATED_VERSION");
                        break;
                    }
                case DownloadStatus.Downloading:
                    {
                        status = device.GetString("DOWNLOADING");
                        break;
                    }
            }
            return status;
        }
    }
}
