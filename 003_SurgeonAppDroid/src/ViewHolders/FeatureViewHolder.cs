/*
 * Renders a feature tile in one of two layouts, chosen by FeatureTypeId. Featured tiles always
 * show the title and the item count. Other tiles show day, month and title, plus either a duration
 * or an item count depending on whether the feature points at an asset or a collection. Every Bind
 * first hides and empties all views, and LoadMetaData then reveals only those with data, so a
 * reused holder keeps no text from its previous feature. Each bind also replaces the cancellation
 * token source handed to the image load.
 */
namespace SurgeonApp.Droid.ViewHolders
{
    using System;
    using System.Threading;
    using global::Android.Support.V7.Widget;
    using global::Android.Text;
    using global::Android.Views;
    using global::Android.Widget;
    using Lorlatro.Common.Helpers;
    using Lorlatro.Common.Models;
    using SurgeonApp.Droid.Helpers;

    public class FeatureViewHolder : RecyclerView.ViewHolder, IBindable<Feature>
    {
        private static Java.Lang.ICharSequence empty = new Java.Lang.String("");

        private Feature feature;

        private string itemLabel = "";

        private string itemsLabel;

        private CancellationTokenSource tokenSource;

        public FeatureViewHolder(View itemView, Action<Feature, ActionType> clickListener)
            : base(itemView)
        {
            imageView = itemView.FindViewById<ImageView>(Resource.Id.image);
            dayText = itemView.FindViewById<TextView>(Resource.Id.day_text);
            durationText = itemView.FindViewById<TextView>(Resource.Id.duration_text);
            itemCountText = itemView.FindViewById<TextView>(Resource.Id.item_count_text);
            monthText = itemView.FindViewById<TextView>(Resource.Id.month_text);
            titleText = itemView.FindViewById<TextView>(Resource.Id.title_text);
            this.itemLabel = itemView.Context.GetString(Resource.String.ITEM) + ": ";
            this.itemsLabel = itemView.Context.GetString(Resource.String.ITEMS) + ": ";
            // With no listener, taps are not handled at all; the lambda reads the feature field at
            // tap time, so it reports the feature currently bound.
            if (clickListener != null)
            {
                itemView.Click += (s, e) => clickListener.Invoke(feature, ActionType.Clicked);
            }
        }

        private ImageView imageView { get; set; }

        private TextView dayText { get; set; }

        private TextView durationText { get; set; }

        private TextView itemCountText { get; set; }

        private TextView monthText { get; set; }

        private TextView titleText { get; set; }

        public void Bind(Feature feature)
        {
            // Binding always resets and reloads, even when the same feature is bound again.
            this.feature = feature;
            this.PrepareForReuse();
            this.LoadMetaData();
        }

        private void PrepareForReuse()
        {
            // Cancel before replacing, so the previous feature's image request is signalled before
            // the new one starts.
            this.tokenSource?.Cancel();
            this.tokenSource = new CancellationTokenSource();
            this.imageView?.SetImageResource(Resource.Drawable.collection512);

            // Each view may be absent from the layout, hence the null checks; hiding them all here
            // lets LoadMetaData show only the fields that have values.
            if (this.dayText != null)
            {
                this.dayText.Visibility = ViewStates.Gone;
                this.dayText.Text = string.Empty;
            }

            if (this.durationText != null)
            {
                this.durationText.Visibility = ViewStates.Gone;
                this.durationText.Text = string.Empty;
            }

            if (this.itemCountText != null)
            {
                this.itemCountText.Visibility = ViewStates.Gone;
                this.itemCountText.Text = string.Empty;
            }

            if (this.monthText != null)
            {
                this.monthText.Visibility = ViewStates.Gone;
                this.monthText.Text = string.Empty;
            }

            if (this.titleText != null)
            {
                this.titleText.Visibility = ViewStates.Gone;
                this.titleText.TextFormatted = empty;
            }
        }

        private void LoadMetaData()
        {

            // FeatureTypeId is an int, so the enum is cast for the comparison.
            var resourceType = this.feature.FeatureTypeId;
            if (resourceType == (int)FeatureType.Featured)
            {
                Images.SetImage(this.imageView, this.feature.FileType, this.feature.ThumbnailUrl, this.tokenSource.Token);

                // Featured tiles skip the emptiness checks: the title and the count show even when
                // DisplayTitle is empty or ItemCount is 0, which gives the ITEM label plus "0".
                this.titleText.TextFormatted = this.feature.DisplayTitle.GetFormattedTextFromMarkdown();
                this.titleText.Visibility = ViewStates.Visible;
                this.itemCountText.Text = $"{(this.feature.ItemCount <= 1 ? this.itemLabel : this.itemsLabel)}{this.feature.ItemCount}";
                this.itemCountText.Visibility = ViewStates.Visible;
            }
            else
            {
                Images.SetImage(this.imageView, this.feature.FileType, this.feature.ThumbnailUrl, this.tokenSource.Token);
                if (this.dayText != null && !string.IsNullOrEmpty(this.feature.DayString))
                {
                    this.dayText.Visibility = ViewStates.Visible;
                    this.dayText.Text = this.feature.DayString;
                }

                if (this.monthText != null && !string.IsNullOrEmpty(this.feature.MonthString))
                {
                    this.monthText.Visibility = ViewStates.Visible;
                    // ToUpper uses the current culture.
                    this.monthText.Text = this.feature.MonthString.ToUpper();
                }

                if (this.titleText != null && !string.IsNullOrEmpty(this.feature.DisplayTitle))
                {
                    this.titleText.Visibility = ViewStates.Visible;
                    this.titleText.TextFormatted = this.feature.DisplayTitle.GetFormattedTextFromMarkdown();
                }

                // Only Asset and Collection add a detail line; any other FeatureItemType leaves
                // both the duration and the count hidden.
                switch (this.feature.FeatureItemType)
                {
                    case FeatureItemType.Asset:
                        // All three conditions must hold: a zero Duration hides the line even when
                        // DurationString has text.
                        if (this.durationText != null && this.feature.Duration > 0 && !string.IsNullOrEmpty(this.feature.DurationString))
                        {
                            this.durationText.Text = this.feature.DurationString;
                            this.durationText.Visibility = ViewStates.Visible;
                        }

                        break;
                    case FeatureItemType.Collection:
                        // A count of 0 keeps the line hidden; 1 shows the ITEM label plus "1", and
                        // 5 shows the ITEMS label plus "5".
                        if (this.itemCountText != null && this.feature.ItemCount != 0)
                        {
                            this.itemCountText.Text = $"{(this.feature.ItemCount <= 1 ? this.itemLabel : this.itemsLabel)}{this.feature.ItemCount}";
                            this.itemCountText.Visibility = ViewStates.Visible;
                        }

                        break;
                }
            }
        }
    }
}
