/*
 * Fills one row of a downloaded-asset list from an AssetItem: the constructor looks up the row's
 * views once, and BindAsset pushes a new item into them each time the row is reused. Each bind
 * first sets a default thumbnail for the file type. It then cancels the previous bind's token and
 * starts a thumbnail load with a new one. Last, it writes the text rows, the favorite star and the
 * adapter position tags. The holder also registers itself as the row's context-menu listener and
 * adds two fixed menu entries.
 */
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SurgeonApp.Common.Models;
using Lorlatro.Common.Models;
using Android.Support.V7.Widget;
using System.Threading;
using Android.Graphics;
using SurgeonApp.Droid.Helpers;

namespace SurgeonApp.Droid.ViewHolders
{
	public class DownloadedAssetListItemViewHolder : RecyclerView.ViewHolder, View.IOnCreateContextMenuListener, View.IOnLongClickListener, View.IOnClickListener, IMenuItemOnMenuItemClickListener
    {
        /// <summary>
        /// These labels are static, so every holder shares them; each constructor call rebuilds
        /// them from the current context's strings and overwrites the values for all rows.
        /// </summary>
        private static string DateLabel = "";
        private static string FileSizeLabel = "";
        private static string PresenterLabel = "";
        private AssetItem assetItem;
        private ImageView imageView { get; set; }
        private TextView dateTextView;
        private TextView durationTextView;
        private TextView fileSizeTextView;
        private TextView presenterTextView;
        private TextView titleTextView;

        public ImageButton favoriteButton;
        public ImageButton shareButton;
        public ImageButton localSaveButton;
		public ProgressBar downloaded_asset_list_loading_progress_bar;

        /// <summary>
        /// Owns the cancellation for the thumbnail load started by the latest bind; ResetToken
        /// replaces it on every bind.
        /// </summary>
        CancellationTokenSource tokenSource;

        private AssetClickEventArgs AssetClickEventArgs { get; set; }
		public DownloadedAssetListItemViewHolder(View itemView, System.Action<AssetClickEventArgs> clickListener, System.Action<AssetClickEventArgs> listenerLong) : base(itemView)
        {
            DateLabel = itemView.Context.GetString(Resource.String.revised) + ": ";
            FileSizeLabel = itemView.Context.GetString(Resource.String.FILE_SIZE) + ": ";
            PresenterLabel = itemView.Context.GetString(Resource.String.PRESENTER) + ": ";
            titleTextView = itemView.FindViewById<TextView>(Resource.Id.TitleTextView);
            dateTextView = itemView.FindViewById<TextView>(Resource.Id.DateTextView);
            fileSizeTextView = itemView.FindViewById<TextView>(Resource.Id.FileSizeTextView);
            presenterTextView = itemView.FindViewById<TextView>(Resource.Id.presenterTextView);
            durationTextView = itemView.FindViewById<TextView>(Resource.Id.DurationTextView);
            imageView = itemView.FindViewById<ImageView>(Resource.Id.imageView);
			shareButton = itemView.FindViewById<ImageButton>(Resource.Id.downloaded_asset_list_share_button);
            favoriteButton = itemView.FindViewById<ImageButton>(Resource.Id.downloaded_asset_list_favorite_button);
            localSaveButton = itemView.FindViewById<ImageButton>(Resource.Id.downloaded_asset_list_localSave_button);
			downloaded_asset_list_loading_progress_bar = itemView.FindViewById<ProgressBar>(Resource.Id.downloaded_asset_list_loading_progress_bar);
            // Only the context-menu listener is attached here; the long-click and click interfaces
            // on this class are not registered with any view in this constructor.
            itemView.SetOnCreateContextMenuListener(this);
		}

		public void BindAsset(AssetItem assetItem)
        {
			this.assetItem = assetItem;
            imageView.SetImageResource(Constant.DefaultThumbnail(assetItem.FileType));
            // ResetToken must run before LoadThumbnail, which reads tokenSource.Token; on the
            // first bind tokenSource is still null, so reversing the order would throw.
            ResetToken();
            LoadThumbnail();
            LoadMetaData();
            // Stores the position the holder has at bind time on each button's Tag, so code that
            // handles a button tap can read the row index from the button.
            shareButton.Tag = AdapterPosition;
            favoriteButton.Tag = AdapterPosition;
            localSaveButton.Tag = AdapterPosition;
        }

        private void LoadMetaData()
        {
            // FixedTitle wins over Title; if both are null or empty the title view keeps whatever
            // text it already had.
            if (!string.IsNullOrEmpty(assetItem.FixedTitle))
            {
                titleTextView.TextFormatted = assetItem.FixedTitle.GetFormattedTextFromMarkdown();
            }
            else if (!string.IsNullOrEmpty(assetItem.Title))
            {
                titleTextView.TextFormatted = assetItem.Title.GetFormattedTextFromMarkdown();
            }
            // A null revision date or file size is shown as "NA" after its label.
            dateTextView.Text = $"{DateLabel} {assetItem.RevisionDateString ?? "NA"}";
            fileSizeTextView.Text = $"{FileSizeLabel} {assetItem.FileSizeString ?? "NA"}";

			// Duration is shown only for audio/video items with a positive duration; a zero-length
			// video or a non-AV item hides the row and clears its text.
			if (assetItem.Duration > 0 && assetItem.AudioVideoType)
			{
				durationTextView.Visibility = ViewStates.Visible;
				durationTextView.Text = assetItem.DurationString;
			}
			else if (durationTextView != null)
			{
                durationTextView.Visibility = ViewStates.Gone;
				durationTextView.Text = string.Empty;
			}

			// Whitespace-only presenter strings count as missing and hide the row, so no label is
			// shown without a name.
			if (string.IsNullOrWhiteSpace(assetItem.PresenterString))
            {
				presenterTextView.Visibility = ViewStates.Gone;
				presenterTextView.Text = string.Empty;
			}
			else
			{
				presenterTextView.Visibility = ViewStates.Visible;
				presenterTextView.Text = PresenterLabel + assetItem.PresenterString;
			}

			// The star image is reset on every bind in both branches, so a recycled row never
			// keeps the previous item's favorite state.
			if (assetItem.IsFavorite)
			{
				favoriteButton.SetImageResource(Resource.Drawable.btn_star_red);
			}
			else
			{
				favoriteButton.SetImageResource(Resource.Drawable.btn_star_off);
			}
        }
        private void LoadThumbnail()
        {
            // With no thumbnail URL the default image set in BindAsset stays in place.
            if (!string.IsNullOrWhiteSpace(assetItem.ThumbnailUrl))
            {
                Images.SetThumbnailImage(imageView, assetItem, tokenSource.Token);
            }
        }
        private void ResetToken()
        {
            if (tokenSource != null)
            {
                // Cancelling signals the token given to the earlier SetThumbnailImage call before
                // a fresh source is created for the new item.
                tokenSource.Cancel();
            }
            tokenSource = new CancellationTokenSource();
        }

        public void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
			// Both entries use group 0 and order 0, so they appear in the order added.
			menu.Add(0, Resource.Id.animateToItem, 0, Resource.String.animate_to_item);
			menu.Add(0, Resource.Id.itemDetails1, 0, Resource.String.item_details);
		}
		public bool OnLongClick(View v)
		{
			// Captures the view, current adapter position and bound item for this long click, then
			// returns true to report the event as handled.
			AssetClickEventArgs = new AssetClickEventArgs
			{
				View = v,
				Position = this.AdapterPosition,
				AssetItem = this.assetItem
			};

            return true;
        }
		public bool OnMenuItemClick(IMenuItem item)
        {
            return false;
        }
		public void OnClick(View v)
		{
		}
	}
}
