/*
 * Shows one collection as a card: a markdown-rendered title, a thumbnail and an item count that
 * uses the singular or plural label. Bind resets the views and starts a new image load only when a
 * collection with a different Id arrives. PrepareForReuse must run before the image request
 * because it creates the cancellation token source that the request uses.
 */
namespace SurgeonApp.Droid.ViewHolders
{
    using System;
    using System.Threading;
    using global::Android.Content;
    using global::Android.Graphics;
    using global::Android.Support.V7.Widget;
    using global::Android.Text;
    using global::Android.Views;
    using global::Android.Widget;
    using Lorlatro.Common.Helpers;
    using Lorlatro.Common.Models;
    using SurgeonApp.Common.Constants;
    using SurgeonApp.Common.Managers;
    using SurgeonApp.Droid.Helpers;
    using Images = SurgeonApp.Droid.Helpers.Images;

    public class CollectionCardViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Shared empty char sequence, so clearing the formatted title on reuse needs no new
        /// allocation.
        /// </summary>
        private static Java.Lang.ICharSequence empty = new Java.Lang.String("");

        private readonly string itemLabel;
        private readonly string itemsLabel;

        private Collection collection;

        /// <summary>
        /// Replaced on every reset; cancelling the old one signals the image request started for
        /// the previous collection.
        /// </summary>
        protected CancellationTokenSource ImageViewTokenSource;

        public CollectionCardViewHolder(View itemView, Action<Collection, ActionType> clickListener)
            : base(itemView)
        {
            this.itemLabel = itemView.Context.GetString(Resource.String.ITEM) + ": ";
            this.itemsLabel = itemView.Context.GetString(Resource.String.ITEMS) + ": ";

            titleTextView = itemView.FindViewById<TextView>(Resource.Id.title_text);
            imageView = itemView.FindViewById<ImageView>(Resource.Id.image);
            itemCountTextView = itemView.FindViewById<TextView>(Resource.Id.item_count_text);

            // The lambda reads the field at tap time, so it reports the collection currently
            // bound; before the first Bind it passes null.
            itemView.Click += (sender, e) => clickListener?.Invoke(this.collection, ActionType.Clicked);
        }

        private ImageView imageView { get; set; }

        private TextView titleTextView { get; set; }

        private TextView itemCountTextView { get; set; }

        public void Bind(Collection collection, int position)
        {
            LogManager.Shared.Info($"Binding collection {position} of type:{collection.ThumbnailUrl}");
            // Binding the same Id again changes nothing, so neither the views nor Position are
            // refreshed for it.
            if (this.collection?.Id != collection.Id)
            {
                this.collection = collection;
                this.collection.Position = position;
                this.PrepareForReuse();
                if (!string.IsNullOrWhiteSpace(collection.ThumbnailUrl))
                {
                    Images.SetImage(this.imageView, "collection", collection.ThumbnailUrl, this.ImageViewTokenSource.Token);
                }

                this.LoadMetaData();
            }
        }

        private void PrepareForReuse()
        {
            this.ImageViewTokenSource?.Cancel();
            this.ImageViewTokenSource = new CancellationTokenSource();
            titleTextView.TextFormatted = empty;
            itemCountTextView.Text = "";
            this.imageView?.SetImageResource(Resource.Drawable.collection512);
        }

        private void LoadMetaData()
        {
            titleTextView.TextFormatted = this.collection.Title.GetFormattedTextFromMarkdown();

            // Counts of 1 or less take the ITEM label: 0 gives the ITEM label plus "0", and 3
            // gives the ITEMS label plus "3".
            itemCountTextView.Text = (this.collection.ItemCount <= 1 ? this.itemLabel : this.itemsLabel) + this.collection.ItemCount;
        }
    }
}
