/*
 * Shows a sales resource section as a row with a plain-text title and a fixed icon picked by
 * section type; taps report the bound section to the click callback. Binding stores the section,
 * resets the title and sets the default file icon, then fills both from the section.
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

    public class SalesResourceItemViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Empty char sequence reused to clear the formatted text.
        /// </summary>
        private static Java.Lang.ICharSequence empty = new Java.Lang.String("");

        public static string PresenterLabel = "";

        private SalesResourceSectionItem section;

        private CancellationTokenSource tokenSource;

        public SalesResourceItemViewHolder(View itemView, Action<SalesResourceSectionItem, ActionType> clickListener)
            : base(itemView)
        {
            titleTextView = itemView.FindViewById<TextView>(Resource.Id.title_text);
            imageView = itemView.FindViewById<ImageView>(Resource.Id.image);

            // The lambda reads the section field at tap time, so it reports the section currently
            // bound.
            itemView.Click += (sender, e) => clickListener(section, ActionType.Clicked);
        }

        private ImageView imageView { get; set; }

        private TextView titleTextView { get; set; }

        private TextView durationTextView { get; set; }

        private TextView presenterTextView { get; set; }

        public void BindSalesResourceSection(SalesResourceSectionItem section)
        {
            this.section = section;
            this.PrepareForReuse();
            this.LoadMetaData();
        }

        private void PrepareForReuse()
        {
            this.tokenSource?.Cancel();
            this.tokenSource = new CancellationTokenSource();
            // Clearing both Text and TextFormatted leaves no styled text behind from a previous
            // bind.
            titleTextView.Text = "";
            titleTextView.TextFormatted = empty;
            // The default icon stays only when LoadMetaData finds no specific type.
            this.imageView?.SetImageResource(Resource.Drawable.default_file256);
        }

        private void LoadMetaData()
        {
            // The title is set as plain text, without markdown formatting.
            titleTextView.Text = this.section.Title;

            // Five resource types get their own icon; any other type falls back to the default
            // file icon.
            switch (this.section.SectionType)
            {
                case ResourceType.Video:
                    this.imageView?.SetImageResource(Resource.Drawable.video256);
                    break;
                case ResourceType.Presentation:
                    this.imageView?.SetImageResource(Resource.Drawable.presentation256);
                    break;
                case ResourceType.Document:
                    this.imageView?.SetImageResource(Resource.Drawable.document256);
                    break;
                case ResourceType.Image:
                    this.imageView?.SetImageResource(Resource.Drawable.image256);
                    break;
                case ResourceType.Spreadsheet:
                    this.imageView?.SetImageResource(Resource.Drawable.sheets256);
                    break;
                default:
                    this.imageView?.SetImageResource(Resource.Drawable.default_file256);
                    break;
            }
        }
    }
}
