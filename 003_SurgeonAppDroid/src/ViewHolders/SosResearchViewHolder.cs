/*
 * Shows a single feature's markdown title in a list row and reports taps on the row or its
 * view-report button to the owner's callback.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Models;
using SurgeonApp.Droid.Helpers;

namespace SurgeonApp.Droid.ViewHolders
{
	public class SosResearchViewHolder : RecyclerView.ViewHolder, IBindable<Feature>
    {
        static Java.Lang.ICharSequence empty = new Java.Lang.String("");
        private Feature feature;
        private TextView titleText { get; set; }
        private Button viewReport;
        public SosResearchViewHolder(View itemView, Action<Feature, ActionType> clickListener) : base(itemView)
        {
			titleText = itemView.FindViewById<TextView>(Resource.Id.TitleTextView);
            viewReport = itemView.FindViewById<Button>(Resource.Id.view_report);

            // Without a listener, neither the row nor the button gets a click handler.
            if (clickListener != null)
            {
                // The lambdas read the feature field when clicked, not when created, so they
                // always report the currently bound feature.
                itemView.Click += (object sender, EventArgs e) => clickListener(feature, ActionType.Clicked);
                viewReport.Click += (object sender, EventArgs e) => clickListener(feature, ActionType.Clicked);
            }
        }

        public void Bind(Feature feature)
        {
            this.feature = feature;
            // The title is cleared before the new one is loaded, so the row never briefly shows
            // the previous feature's title.
            PrepareForReuse();
            LoadMetaData();
        }

        void PrepareForReuse()
        {
			titleText.TextFormatted = empty;
        }

        void LoadMetaData()
		{
			titleText.TextFormatted = feature.DisplayTitle.GetFormattedTextFromMarkdown();
        }
    }
}
