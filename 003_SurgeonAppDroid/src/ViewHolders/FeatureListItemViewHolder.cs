/*
 * Renders one Feature row in a list by overriding the hooks of BaseResourceListItemViewHolder,
 * which also supplies Item, the row's views and its labels. The constructor turns on share and
 * download support and caches localized labels and the item-count view. LoadMetaData fills the
 * thumbnail, title, date, duration, size, count and type from Item. CreateMenu and
 * DisplayMenuButton choose the popup actions from FeatureItemType and the asset's download status.
 * The share, download, delete and clear-status overrides hand the chosen action to a detail view
 * model or to DownloadManager.Shared.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using Java.Net;
using Java.Lang;
using System.Threading.Tasks;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.ViewModels;
using System.Threading;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.Helpers;
using Collection = Lorlatro.Common.Models.Collection;

namespace SurgeonApp.Droid.ViewHolders
{
    public class FeatureListItemViewHolder : BaseResourceListItemViewHolder<Feature>
    {
        TextView itemCountTextView { get; set; }
        /// <summary>
        /// Plural label, used only when ItemCount is greater than 1; itemLabel covers every other
        /// count.
        /// </summary>
        string itemsLabel = "";
        string itemLabel;

        public FeatureListItemViewHolder(View itemView, Action<Feature, ActionType> clickListener) : base(itemView, clickListener, ViewType.FeatureList)
        {
            // Both flags are read by CreateMenu and DisplayMenuButton to decide which actions to
            // offer.
            mSupportsShare = true;
            mSupportsDownload = true;

            // Each label ends in ": " so LoadMetaData can put the value straight after it.
            DateLabel = itemView.Context.GetString(Resource.String.asset_date_label) + ": ";
            itemLabel = itemView.Context.GetString(Resource.String.collection_item_label) + ": ";
            itemsLabel = itemView.Context.GetString(Resource.String.collection_items_label) + ": ";
            ResourceTypeLabel = itemView.Context.GetString(Resource.String.asset_type_label) + ": ";

            itemCountTextView = itemView.FindViewById<TextView>(Resource.Id.collection_asset_count);
        }

        public override void Bind(Feature item, int position)
        {
            base.Bind(item, position);
        }

        protected override void CreateMenu(PopupMenu menu)
        {
            // Asset rows get the asset menu with its download actions toggled by status; every
            // other type has those three entries removed.
            switch (Item.FeatureItemType)
            {
                case FeatureItemType.Asset:
                    menu.MenuInflater.Inflate(Resource.Menu.menu_asset_options, menu.Menu);
                    // Status is looked up by the asset's Id together with its Hash.
                    var downloadStatus = DownloadManager.Shared.DownloadStatusForAsset(Item.Id, Item.Hash);
                    // Download shows until the asset is Downloaded, and delete shows only after it
                    // is. Retry shows only for Errored or NotEnoughSpace, so an Errored asset
                    // offers download and retry but not delete.
                    menu.Menu.FindItem(Resource.Id.menu_action_download).SetVisible(downloadStatus != DownloadStatus.Downloaded);
                    menu.Menu.FindItem(Resource.Id.menu_action_delete).SetVisible(downloadStatus == DownloadStatus.Downloaded);
                    menu.Menu.FindItem(Resource.Id.menu_action_retry).SetVisible(downloadStatus == DownloadStatus.Errored || downloadStatus == DownloadStatus.NotEnoughSpace);
                    break;
                default:
                    menu.Menu.RemoveItem(Resource.Id.menu_action_download);
                    menu.Menu.RemoveItem(Resource.Id.menu_action_delete);
                    menu.Menu.RemoveItem(Resource.Id.menu_action_retry);
                    break;
            }


            // The share options are inflated after the asset options, so they appear below them.
            if (mSupportsShare && Item != null)
            {
                menu.MenuInflater.Inflate(Resource.Menu.menu_resource_options, menu.Menu);
            }
            else
            {
                menu.Menu.RemoveItem(Resource.Id.menu_action_share);
            }
        }

        protected override void DisplayMenuButton()
        {
            // The constructor sets mSupportsShare to true, so any non-null Item shows the button.
            if ((Item.FeatureItemType == FeatureItemType.Asset && mSupportsDownload) ||
                ((Item != null) && mSupportsShare))
            {
                MenuButtonContainer.Visibility = ViewStates.Visible;
                MenuButtonContainer.SetOnClickListener(this);
            }
            else
            {
                MenuButtonContainer.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Hides the count so a recycled collection row does not carry its count over to the next
        /// item.
        /// </summary>
        protected override void LocalPrepareForReuse()
        {
            if (itemCountTextView != null)
            {
                itemCountTextView.Visibility = ViewStates.Gone;
            }
        }

        protected override void LoadMetaData()
        {
            // NOTE: set thumb
            if (!string.IsNullOrWhiteSpace(Item.ThumbnailUrl))
            {
                // The token comes from the base class's ImageViewTokenSource, so a pending image
                // load can be cancelled.
                Images.SetImage(ImageView, Item.FileType, Item.ThumbnailUrl, ImageViewTokenSource.Token);
            }

            // The title is converted from markdown to formatted text. An empty title clears the
            // view so a reused row does not keep the old title.
            if (!string.IsNullOrEmpty(Item.DisplayTitle))
            {
                TitleTextView.TextFormatted = Item.DisplayTitle.GetFormattedTextFromMarkdown();
            }
            else
            {
                TitleTextView.Text = "";
            }

            if (DateTextView != null)
            {
                DateTextView.Text = DateLabel + Item.DateString;
                DateTextView.Visibility = ViewStates.Visible;
            }

            if (DurationTextView != null)
            {
                // Duration is shown only when it is positive and the item is audio or video;
                // otherwise the visibility is left as it was.
                if (Item.Duration > 0)
                {
                    if (Item.IsAudio() || Item.IsVideo())
                    {
                        DurationTextView.Visibility = ViewStates.Visible;
                        DurationTextView.Text = Item.DurationString;
                    }
                }
            }

            if (FileSizeTextView != null && Item.FeatureItemType == FeatureItemType.Asset)
            {
                FileSizeTextView.Visibility = ViewStates.Visible;
                // Prints "NA" when FileSizeString is null.
                FileSizeTextView.Text = FileSizeLabel + (Item.FileSizeString ?? "NA");
            }

            if (itemCountTextView != null && Item.FeatureItemType == FeatureItemType.Collection)
            {
                itemCountTextView.Visibility = ViewStates.Visible;
                // For example, ItemCount 3 gives itemsLabel + "3", while 1 or 0 uses itemLabel.
                itemCountTextView.Text = (Item.ItemCount > 1 ? itemsLabel : itemLabel) + Item.ItemCount;
            }
            else if (itemCountTextView != null)
            {
                itemCountTextView.Visibility = ViewStates.Gone;
            }

            // The presenter is hidden and cleared only when it is blank; a non-blank presenter is
            // not written here.
            if (PresenterTextView != null && string.IsNullOrWhiteSpace(Item.Presenter))
            {
                PresenterTextView.Visibility = ViewStates.Gone;
                PresenterTextView.Text = string.Empty;

            }

            if (ResourceTypeTextView != null)
            {
                ResourceTypeTextView.Text = ResourceTypeLabel + Item.ResourceType;
                ResourceTypeTextView.Visibility = ViewStates.Visible;
            }
        }

        protected override async Task ShareResource()
        {
            // The analytics event is sent before the share starts, whatever the type.
            ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewType), Strings.AnalyticsActionShare, Strings.LabelForFeature(Item, string.Empty));

            // Type is matched as a string. Any value other than "asset" or "collection" shares
            // nothing. Init is awaited so the view model is loaded before its ShareCommand runs.
            switch (Item.Type)
            {
                case "asset":
                    var assetVM = ViewModelLocator.Shared.AssetDetail;
                    await assetVM.Init(Item.AssetId).ConfigureAwait(false);
                    assetVM.ShareCommand?.Execute(null);
                    break;
                case "collection":
                    var colVM = ViewModelLocator.Shared.CollectionDetail;
                    await colVM.Init(Item.CollectionId).ConfigureAwait(false);
                    colVM.ShareCommand?.Execute(null);
                    break;
            }
        }

        protected override async Task DownloadResource()
        {
            await DownloadManager.Shared.DownloadAssetAsync(Item, ViewType).ConfigureAwait(false);
        }

        protected override async Task DeleteResource()
        {
            // The token source is local to this call and nothing here cancels it.
            var tokenSource = new CancellationTokenSource();
            await DownloadManager.Shared.DeleteAssetAsync(Item, ViewType, tokenSource.Token).ConfigureAwait(false);
        }

        protected override async Task ClearStatus()
        {
            // The "as" cast gives null when the Feature does not implement IDownloadedItem.
            await DownloadManager.Shared.ClearDownloadStatus(Item as IDownloadedItem, ViewType).ConfigureAwait(false);
        }
    }


}
