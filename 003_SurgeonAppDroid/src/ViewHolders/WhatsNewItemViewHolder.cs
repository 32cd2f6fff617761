/*
 * Binds an AssetItem into a "what's new" row with image, title, duration and presenter. BindAsset
 * stores the item, then PrepareForReuse cancels any earlier image load, makes a new token and
 * resets the views to a default thumbnail. After that BindAsset starts the product image load with
 * that token and fills in the text fields. The order matters because the reset reads the new
 * item's file type and creates the token the image load uses.
 */
using System;
using System.Threading;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using Java.Lang;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Helpers;

namespace SurgeonApp.Droid.ViewHolders
{
    public class WhatsNewItemViewHolder : RecyclerView.ViewHolder
    {
        protected Action<AssetItem, ActionType> itemClicked;

        /// <summary>
        /// One empty char sequence shared by all instances to clear the formatted title.
        /// </summary>
        static ICharSequence empty = new Java.Lang.String("");
        /// <summary>
        /// Static, so each construction overwrites it with the same localized label plus ": ";
        /// LoadMetaData does not use it.
        /// </summary>
        public static string PresenterLabel = "";

        AssetItem assetItem;
        ImageView imageView { get; set; }
        TextView titleTextView { get; set; }
        TextView durationTextView { get; set; }
        TextView presenterTextView { get; set; }

        private CancellationTokenSource tokenSource;

        public WhatsNewItemViewHolder(View itemView, Action<AssetItem, ActionType> clickListener) : base(itemView)
        {
            PresenterLabel = itemView.Context.GetString(Resource.String.asset_list_item_presenter_label) + ": ";

            titleTextView = itemView.FindViewById<TextView>(Resource.Id.asset_list_item_title);
            presenterTextView = itemView.FindViewById<TextView>(Resource.Id.asset_list_item_presenter);
            durationTextView = itemView.FindViewById<TextView>(Resource.Id.asset_list_item_duration);
            imageView = itemView.FindViewById<ImageView>(Resource.Id.asset_list_item_imageview);

            // Reports the item bound at tap time, or null before the first bind.
            itemView.Click += (sender, e) => clickListener(assetItem, ActionType.Clicked);
        }

        public void BindAsset(AssetItem assetItem)
        {
            this.assetItem = assetItem;

            // Must follow the assignment: it reads assetItem.FileType, and on the first bind
            // tokenSource is null until this call creates it.
            PrepareForReuse();
            // Without an image URL the default thumbnail set during reset stays in place.
            if (!string.IsNullOrWhiteSpace(assetItem.ImageUrl))
            {
                Images.SetProductImage(imageView, assetItem, tokenSource.Token);
            }

            LoadMetaData();
        }

        void PrepareForReuse()
        {
            tokenSource?.Cancel();
            tokenSource = new CancellationTokenSource();

            titleTextView.Text = "";
            // Both plain and formatted text are cleared so no styled spans from the previous item
            // remain.
            titleTextView.TextFormatted = empty;
            if (durationTextView != null)
            {
                durationTextView.Text = "";
            }

            if (presenterTextView != null)
            {
                presenterTextView.Text = "";
            }

            // Placeholder for this file type, shown until the product image arrives.
            imageView?.SetImageResource(Constant.DefaultThumbnail(assetItem.FileType));
        }

        void LoadMetaData()
        {
            if (!string.IsNullOrEmpty(assetItem.FixedTitle))
            {
                titleTextView.TextFormatted = assetItem.FixedTitle.GetFormattedTextFromMarkdown();
            }
            else if (!string.IsNullOrEmpty(assetItem.Title))
            {
                titleTextView.TextFormatted = assetItem.Title.GetFormattedTextFromMarkdown();
            }
            else
            {
                titleTextView.Text = "";
            }

            // Both branches set visibility, so a recycled row never keeps the previous item's
            // duration.
            if (durationTextView != null)
            {
                if (assetItem.Duration > 0 && assetItem.AudioVideoType)
                {
                    durationTextView.Visibility = ViewStates.Visible;
                    durationTextView.Text = assetItem.DurationString;
                }
                else
                {
                    durationTextView.Visibility = ViewStates.Gone;
                    durationTextView.Text = string.Empty;
                }
            }

            if (presenterTextView != null)
            {
                // Presenter text is shown as is, without PresenterLabel.
                if (string.IsNullOrWhiteSpace(assetItem.PresenterString))
                {
                    presenterTextView.Visibility = ViewStates.Gone;
                    presenterTextView.Text = string.Empty;
                }
                else
                {
                    presenterTextView.Visibility = ViewStates.Visible;
                    presenterTextView.Text = assetItem.PresenterString;
                }
            }
        }
    }
}
