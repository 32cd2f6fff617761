/*
 * List row model for an asset: plain settable display, download and favorite fields plus three
 * commands. Each command is built on first read and cached in its field, and the delete and
 * download commands gate on DownloadStatus.
 */
using System;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using MvvmHelpers;
using SurgeonApp.Common.Helpers;
using System.Windows.Input;

namespace Lorlatro.Common.Models
{
    public partial class AssetListItem2
    {
        public AssetListItem2()
        {
        }

        /// <summary>
        /// The body is empty: every property keeps its default and nothing is read from assetItem.
        /// </summary>
        public AssetListItem2(AssetItem assetItem)
        {
        }

        public string Id { get; set; }
        public string Title { get; set; }
        public string FixedTitle { get; set; }
        public string FeaturedTitle { get; set; }
        public string LiteratureNumber { get; set; }
        public string Content { get; set; }
        public string AssetTypes { get; set; }
        public string ThumbnailUrl { get; set; }
        public string ImageUrl { get; set; }
        public string ImageXLUrl { get; set; }
        public string FileType { get; set; }
        public bool AudioVideoType { get; set; }
        public string DownloadedUrl { get; set; }
        public string WebsiteUrl { get; set; }
        public string StreamUrl { get; set; }
        public DateTime RevisionDate { get; set; }
        public string RevisionDateString { get; set; }
        public DateTime FeaturedDate { get; set; }
        public string FeaturedDateString { get; set; }
        public int Duration { get; set; }
        public string DurationString { get; set; }
        public double FileSize { get; set; }
        public string FileSizeString { get; set; }
        public string PresenterString { get; set; }
        public string MetadataHash { get; set; }
        public bool IsDownloaded { get; set; }
        public bool IsFavorite { get; set; }

        /// <summary>
        /// Drives the delete and download predicates, which read it each time they are evaluated.
        /// </summary>
        public DownloadStatus DownloadStatus { get; set; }

        ICommand shareCommand;
        public System.Windows.Input.ICommand ShareCommand
        {
            get
            {
                // ?? builds the RelayCommand on first read and stores it, so later reads return
                // the same instance.
                return shareCommand ?? (shareCommand = new RelayCommand(
                    () => ExecuteShareCommand(), null));
            }
        }

        ICommand deleteCommand;
        public System.Windows.Input.ICommand DeleteCommand
        {
            get
            {
                // Delete can run only while DownloadStatus is Downloaded and download only while
                // it is not, so for any status exactly one of the two is enabled.
                return deleteCommand ?? (deleteCommand = new RelayCommand(
                    () => ExecuteDeleteCommand(), () => DownloadStatus == DownloadStatus.Downloaded));
            }
        }

        ICommand downloadCommand;
        public System.Windows.Input.ICommand DownloadCommand
        {
            get
            {
                // Every other status, including Cached, Errored or Paused, leaves download
                // enabled.
                return downloadCommand ?? (downloadCommand = new RelayCommand(
                    () => ExecuteDownloadCommand(), () => DownloadStatus != DownloadStatus.Downloaded));
            }
        }
    }
}
