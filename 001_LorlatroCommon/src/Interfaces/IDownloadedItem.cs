/*
 * Extends IDownloadable with a settable download status and download time, the state a downloads
 * store keeps.
 */
using System;
using Lorlatro.Common.Helpers;
using SQLite;

namespace Lorlatro.Common.Interfaces
{
    #region IDownloadedItem
    public interface IDownloadedItem : IDownloadable
    {
        DownloadStatus DownloadStatus
        {
            get;
            set;
        }

        DateTime DateDownloaded
        {
            get;
            set;
        }
    }
    #endregion IDownloadedItem

}
