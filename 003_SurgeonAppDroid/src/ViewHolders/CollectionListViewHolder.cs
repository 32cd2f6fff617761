/*
 * Adapts the shared resource list row to collections by adding an item count with the singular or
 * plural label. It turns sharing on and downloading off, so the popup menu offers only Share. The
 * base class drives binding and menus, and this class supplies LoadMetaData, DisplayMenuButton and
 * CreateMenu. It also supplies the download, share, delete and clear-status actions, which forward
 * to DownloadManager or the collection detail view model. Labels are read from string resources
 * once, in the constructor.
 */
namespace SurgeonApp.Droid.ViewHolders
{
    using System;
    using System.Threading.Tasks;
    using global::Android.Content;
    using global::Android.Net;
    using global::Android.Support.V7.Widget;
    using global::Android.Text;
    using global::Android.Views;
    using global::Android.Widget;
    using Lorlatro.Common.Helpers;
    using Lorlatro.Common.Interfaces;
    using SurgeonApp.Common.Constants;
    using SurgeonApp.Common.Managers;
    using SurgeonApp.Common.ViewModels;
    using SurgeonApp.Droid.Helpers;
    using Images = SurgeonApp.Droid.Helpers.Images;
    using SurgeonApp.Droid.ViewModels;
    using ViewModelLocator = SurgeonApp.Droid.ViewModels.ViewModelLocator;

    public class CollectionListViewHolder : BaseResourceListItemViewHolder<Lorlatro.Common.Models.Collection>
    {
        private string itemsLabel;

        public CollectionListViewHolder(View itemView, Action<Lorlatro.Common.Models.Collection, ActionType> itemClicked, ViewType viewType)
            : base(itemView, itemClicked, viewType)
        {
            // With these flags, CreateMenu takes its removal branch for the download entries and
            // its inflate branch for Share whenever Item is set.
            this.mSupportsShare = true;
            this.mSupportsDownload = false;
            this.DateLabel = itemView.Context.GetString(Resource.String.file_date) + ": ";
            this.itemLabel = itemView.Context.GetString(Resource.String.ITEM) + ": ";
            this.itemsLabel = itemView.Context.GetString(Resource.String.ITEMS) + ": ";
            this.itemCountTextView = itemView.FindViewById<TextView>(Resource.Id.item_count_text);
        }

        private TextView itemCountTextView { get; set; }

        /// <summary>
        /// The field initialiser runs before the constructor body, so this empty string is
        /// overwritten by the ITEM label.
        /// </summary>
        private string itemLabel = "";

        public override void Bind(Lorlatro.Common.Models.Collection item, int position)
        {
            base.Bind(item, position);
        }

        protected override void DisplayMenuButton()
        {
            // Without a bound item the menu button is hidden, whatever the flags say.
            if ((this.Item != null && this.mSupportsDownload) || (this.Item != null && this.mSupportsShare))
            {
                this.MenuButtonContainer.Visibility = ViewStates.Visible;
                this.MenuButtonContainer.SetOnClickListener(this);
            }
            else
            {
                this.MenuButtonContainer.Visibility = ViewStates.Gone;
            }
        }

        protected override void LoadMetaData()
        {
            if (!string.IsNullOrWhiteSpace(this.Item.ThumbnailUrl))
            {
                Images.SetImage(this.ImageView, this.Item.FileType, this.Item.ThumbnailUrl, this.ImageViewTokenSource.Token);
            }

            // The check is on Title, but DisplayTitle is what gets rendered; an empty Title leaves
            // the title view untouched here.
            if (!string.IsNullOrEmpty(this.Item.Title))
            {
                this.TitleTextView.TextFormatted = this.Item.DisplayTitle.GetFormattedTextFromMarkdown();
            }

            // The null checks let layouts that omit the date or item-count view reuse this holder.
            if (this.DateTextView != null)
            {
                this.DateTextView.Text = this.DateLabel + this.Item.DisplayDate;
                this.DateTextView.Visibility = ViewStates.Visible;
            }

            if (this.itemCountTextView != null)
            {
                this.itemCountTextView.Visibility = ViewStates.Visible;
                // 1 or less takes the ITEM label: ItemCount 1 shows the ITEM label plus "1", and
                // ItemCount 4 shows the ITEMS label plus "4".
                this.itemCountTextView.Text = $"{(this.Item.ItemCount <= 1 ? this.itemLabel : this.itemsLabel)}{this.Item.ItemCount}";
            }
        }

        protected override void CreateMenu(global::Android.Support.V7.Widget.PopupMenu menu)
        {
            if (this.mSupportsDownload && this.Item != null)
            {
                menu.MenuInflater.Inflate(Resource.Menu.resource_list_item_menu, menu.Menu);

                // Status decides which entries show: Downloading shows only Cancel, Downloaded or
                // LatestUpdateDownloaded show Download and Remove, and any other status shows only
                // Download.
                DownloadStatus status = DownloadManager.Shared.DownloadStatusForAsset(this.Item.Id, this.Item.Hash);

                menu.Menu.FindItem(Resource.Id.resource_list_item_menu_download).SetVisible(status != DownloadStatus.Downloading);
                menu.Menu.FindItem(Resource.Id.resource_list_item_menu_cancel).SetVisible(status == DownloadStatus.Downloading);
                menu.Menu.FindItem(Resource.Id.resource_list_item_menu_remove).SetVisible(status == DownloadStatus.Downloaded || status == DownloadStatus.LatestUpdateDownloaded);
            }
            else
            {
                // This path never inflates the download menu resource; it removes those entries in
                // case the menu already holds them.
                menu.Menu.RemoveItem(Resource.Id.resource_list_item_menu_download);
                menu.Menu.RemoveItem(Resource.Id.resource_list_item_menu_cancel);
                menu.Menu.RemoveItem(Resource.Id.resource_list_item_menu_remove);
            }

            if (this.mSupportsShare && this.Item != null)
            {
                menu.MenuInflater.Inflate(Resource.Menu.resource_list_item_menu_share, menu.Menu);
            }
            else
            {
                menu.Menu.RemoveItem(Resource.Id.resource_list_item_menu_share);
            }
        }

        protected override async Task DownloadResource()
        {
            await DownloadManager.Shared.DownloadAssetAsync(this.Item, this.ViewType);
        }

        protected override async Task ShareResource()
        {
            LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(this.ViewType), Strings.AnalyticsActionShare, Strings.LabelForFeature(this.Item));
            // The locator's shared CollectionDetail instance is re-initialised with this item's
            // Id, and Init is awaited first so that ShareCommand runs against that item.
            CollectionDetailViewModel vm = ViewModelLocator.Shared.CollectionDetail;

            await vm.Init(this.Item.Id);
            vm.ShareCommand?.Execute(null);
        }

        protected override async Task DeleteResource()
        {
            // Passes a fresh token that nothing here cancels, so the delete runs to completion
            // from this call's side.
            await DownloadManager.Shared.DeleteAssetAsync(this.Item, this.ViewType, new System.Threading.CancellationTokenSource().Token, null, true);
        }

        protected override async Task ClearStatus()
        {
            // The as cast yields null if the collection does not implement IDownloadedItem.
            await DownloadManager.Shared.ClearDownloadStatus(this.Item as IDownloadedItem, this.ViewType);
        }
    }
}
