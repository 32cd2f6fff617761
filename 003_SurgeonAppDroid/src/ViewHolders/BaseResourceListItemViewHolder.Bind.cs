using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Droid.ViewHolders
{
    /// <summary>
    /// Binding an item to the row, and the row's hold on the item's running download.
    /// </summary>
    public abstract partial class BaseResourceListItemViewHolder<T>
    {
        /// <summary>
        /// Clears what the last item left (the placeholder image is this item's file type's), then
        /// shows this item, its menu button and its download state.
        /// </summary>
        public virtual void Bind(T item, int position)
        {
            Item = item;
            PrepareForReuse();
            LoadMetaData();
            DisplayMenuButton();
            UpdateUIDownloadStatus();
        }

        /// <summary>
        /// Points the item's running download at this row's progress reporter.
        /// </summary>
        protected void SetDownloadProgressListener()
        {
            if (Item is IDownloadable downloadable)
                DownloadManager.Shared.SetAssetProgressListener(downloadable.Id, ProgressReporter);
        }

        protected void CancelDownload()
        {
            if (Item is IDownloadable downloadable)
                DownloadManager.Shared.CancelDownload(downloadable.Id, ViewType);
        }
    }
}
