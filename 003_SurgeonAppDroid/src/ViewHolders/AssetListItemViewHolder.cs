/*
 * Binds an AssetItem into a list row built by the base holder. It fills in the title, date, file
 * size and duration, and hides the presenter and type fields when they are blank. It also starts a
 * cancellable thumbnail load. The popup menu adapts its download, remove and retry entries to the
 * asset's current DownloadManager status. The share, download, delete and clear actions forward to
 * DownloadManager or to the shared asset detail view model.
 */
using System;
using System.Threading.Tasks;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.ViewModels;
using Java.Lang;

namespace SurgeonApp.Droid.ViewHolders
{
    public class AssetListItemViewHolder : BaseResourceListItemViewHolder<AssetItem>
    {
        public AssetListItemViewHolder(View itemView, Action<AssetItem,ActionType> assetItemClicked,ViewType viewType) : base(itemView, assetItemClicked,viewType)
        {
            mSupportsShare = true;
            mSupportsDownload = true;

            // The localized label gets ": " appended so LoadMetaData can attach the date string
            // directly after it.
            DateLabel = itemView.Context.GetString(Resource.String.asset_list_item_date_modified_label) + ": ";
        }

        public override void Bind(AssetItem item, int position)
        {
            base.Bind(item, position);
        }

        protected override void CreateMenu(Android.Support.V7.Widget.PopupMenu menu)
        {
            if (mSupportsShare && Item != null)
            {
                menu.MenuInflater.Inflate(Resource.Menu.share_download_book_menu, menu.Menu);
                // Looked up by both Id and Hash each time the menu is built, so the entries
                // reflect the latest download state.
                DownloadStatus status = DownloadManager.Shared.DownloadStatusForAsset(Item.Id, Item.Hash);

                // Download shows unless the asset is downloaded, and Remove only when it is. Retry
                // shows for Errored or Extracting, so an Errored asset shows both Download and
                // Retry.
                menu.Menu.FindItem(Resource.Id.share_download_book_menu_download).SetVisible(status != DownloadStatus.Downloaded);
                menu.Menu.FindItem(Resource.Id.share_download_book_menu_remove).SetVisible(status == DownloadStatus.Downloaded);
                menu.Menu.FindItem(Resource.Id.share_download_book_menu_retry).SetVisible(status == DownloadStatus.Errored || status == DownloadStatus.Extracting);
            }
            else
            {
                // Removing the entries makes sure a menu that already holds them does not offer
                // download actions when there is no item.
                menu.Menu.RemoveItem(Resource.Id.share_download_book_menu_download);
                menu.Menu.RemoveItem(Resource.Id.share_download_book_menu_remove);
                menu.Menu.RemoveItem(Resource.Id.share_download_book_menu_retry);
            }

            if (mSupportsShare && Item != null)
            {
                menu.MenuInflater.Inflate(Resource.Menu.share_book_menu, menu.Menu);
            }
            else
            {
                menu.Menu.RemoveItem(Resource.Id.share_book_menu_share);
            }
        }

        protected override void DisplayMenuButton()
        {
            // The constructor sets both flags to true, so the button currently shows whenever Item
            // is non-null.
            if ((Item != null && mSupportsDownload) || (Item != null && mSupportsShare))
            {
                MenuButtonContainer.Visibility = ViewStates.Visible;
                MenuButtonContainer.SetOnClickListener(this);
            }
            else
            {
                MenuButtonContainer.Visibility = ViewStates.Gone;
            }
        }

        protected override void LoadMetaData()
        {
            // cancel any previously running ImageView tasks
            ImageViewTokenSource?.Cancel();
            // Cancelling the old source signals any thumbnail load started for the row's previous
            // item, and a fresh source serves the new load.
            ImageViewTokenSource = new System.Threading.CancellationTokenSource();

            if (!string.IsNullOrWhiteSpace(Item.ThumbnailUrl))
            {
                LogManager.Shared.Info($"loading image {Item.ThumbnailUrl}");
                Images.SetThumbnailImage(ImageView, Item, ImageViewTokenSource.Token);
            }

            // FixedTitle takes precedence over Title; if both are empty the title view keeps
            // whatever text it already had.
            if (!string.IsNullOrEmpty(Item.FixedTitle))
            {
                TitleTextView.TextFormatted = Item.FixedTitle.GetFormattedTextFromMarkdown();
            }
            else if (!string.IsNullOrEmpty(Item.Title))
            {
                TitleTextView.TextFormatted = Item.Title.GetFormattedTextFromMarkdown();
            }

            if (DateTextView != null)
            {
                // Featured dashboard rows show the featured date and all other rows show the
                // revision date; a null string becomes "NA".
                DateTextView.Text = DateLabel + ((ViewType == ViewType.DashboardFeatured ? Item.FeaturedDateString : Item.RevisionDateString) ?? "NA");
                DateTextView.Visibility = ViewStates.Visible;
            }

            if (FileSizeTextView != null)
            {
                FileSizeTextView.Text = FileSizeLabel + (Item.FileSizeString ?? "NA");
                FileSizeTextView.Visibility = ViewStates.Visible;
            }

            // Shown only for audio or video with a positive duration; otherwise this method leaves
            // the view's visibility unchanged.
            if (Item.Duration > 0 && Item.AudioVideoType)
            {
                DurationTextView.Visibility = ViewStates.Visible;
                DurationTextView.Text = Item.DurationString;
            }

            // This method only hides the presenter view; it never fills it or makes it visible
            // again.
            if (string.IsNullOrWhiteSpace(Item.PresenterString))
            {
                PresenterTextView.Visibility = ViewStates.Gone;
                PresenterTextView.Text = string.Empty;
            }

            if (ResourceTypeTextView != null && string.IsNullOrWhiteSpace(Item.AssetTypes))
            {
                ResourceTypeTextView.Visibility = ViewStates.Gone;
                ResourceTypeTextView.Text = string.Empty;
            }
        }

        protected override async Task ShareResource()
        {
            LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewType), Strings.AnalyticsActionShare, Strings.LabelForAssetDetails(Item));

            AssetDetailViewModel vm = SurgeonApp.Droid.ViewModels.ViewModelLocator.Shared.AssetDetail;
            // Init loads this item into the shared detail view model before ShareCommand runs, so
            // the share acts on this row's asset.
            await vm.Init(Item.Id, Item.Position);
            vm.ShareCommand?.Execute(null);
        }

        protected override async Task DownloadResource()
        {
            await DownloadManager.Shared.DownloadAssetAsync(Item, ViewType).ConfigureAwait(false);
        }

        protected override async Task DeleteResource()
        {            
            // This source is never cancelled, so the delete cannot be stopped from here.
            var token = new System.Threading.CancellationTokenSource();

            await DownloadManager.Shared.DeleteAssetAsync(Item, ViewType, token.Token).ConfigureAwait(false);
        }

        protected override async Task ClearStatus()
        {
            // Without ConfigureAwait(false), this continues on the captured context, unlike the
            // download and delete calls.
            await DownloadManager.Shared.ClearDownloadStatus(Item, ViewType);
        }
    }
}
