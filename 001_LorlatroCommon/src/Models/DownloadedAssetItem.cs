/*
 * SQLite row for a downloaded asset, mapping id, hash, size, status, download time and local path
 * to lower-case columns.
 */
using System;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using SQLite;

namespace Lorlatro.Common.Models
{
    public partial class DownloadedAssetItem : IDownloadedItem
    {
        [Column("id")]
        public string Id { get; set; }

        [Column("hash")]
        public string Hash { get; set; }

        [Column("filesize")]
        public double FileSize { get; set; }

        /// <summary>
        /// sqlite-net stores enums as their integer value by default, so DownloadStatus numbers
        /// must stay fixed once rows exist.
        /// </summary>
        [Column("downloadstatus")]
        public DownloadStatus DownloadStatus { get; set; }

        [Column("datedownloaded")]
        public DateTime DateDownloaded { get; set; }

        [Column("localurl")]
        public string LocalUrl { get; set; }

        public DownloadedAssetItem()
        {
        }
    }
}
