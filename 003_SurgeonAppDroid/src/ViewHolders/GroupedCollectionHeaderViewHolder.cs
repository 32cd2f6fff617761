/*
 * Shows the header of a collection group: title, subtitle and a View all marker. Header taps reach
 * the group callback only when the group holds fewer items than its total. A missing subtitle is
 * built from the showing format string and written back onto the group, so later binds of that
 * group reuse it.
 */
namespace SurgeonApp.Droid.ViewHolders
{
    using System;
    using global::Android.Support.V7.Widget;
    using global::Android.Text;
    using global::Android.Views;
    using global::Android.Widget;
    using Lorlatro.Common.Helpers;
    using Lorlatro.Common.Models;
    using SurgeonApp.Droid.Helpers;

    public class GroupedCollectionHeaderViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        private readonly Action<CollectionGroup, ActionType> GroupClicked;

        private readonly string showingLabel = "";

        private CollectionGroup assetGroup;

        public GroupedCollectionHeaderViewHolder(View itemView, Action<CollectionGroup, ActionType> groupClicked, Action<Collection, ActionType> itemClicked)
            : base(itemView)
        {
            this.TitleTextView = itemView.FindViewById<TextView>(Resource.Id.title_text);
            this.SubTitleTextView = itemView.FindViewById<TextView>(Resource.Id.sub_title_text);
            this.ViewAllTextView = itemView.FindViewById<TextView>(Resource.Id.view_all_text);
            this.showingLabel = itemView.Context.GetString(Resource.String.showing);
            itemView.SetOnClickListener(this);

            this.GroupClicked = groupClicked;
        }

        private TextView ViewAllTextView { get; set; }

        private TextView SubTitleTextView { get; set; }

        private TextView TitleTextView { get; set; }

        public CollectionGroup AssetGroup
        {
            get
            {
                return this.assetGroup;
            }

            set
            {
                this.assetGroup = value;
                this.TitleTextView.Text = this.assetGroup.Title;
                // Only an empty subtitle is filled, so one set elsewhere is kept; the format gets
                // the loaded count as its first argument and the total as its second, for example
                // "10" and "42".
                if (string.IsNullOrWhiteSpace(this.assetGroup.SubTitle) && !string.IsNullOrWhiteSpace(this.showingLabel))
                {
                    this.assetGroup.SubTitle = string.Format(this.showingLabel, this.assetGroup.Items.Count.ToString(), this.assetGroup.TotalCount.ToString());
                }

                this.SubTitleTextView.Text = this.assetGroup.SubTitle;
                // View all follows HasMore while OnClick compares the counts, so the two are
                // decided independently.
                this.ViewAllTextView.Visibility = this.assetGroup.HasMore ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public void OnClick(View v)
        {
            // Taps on a fully loaded group, such as 5 items out of a total of 5, are ignored.
            if (this.assetGroup.TotalCount > this.assetGroup.Items.Count)
            {
                this.GroupClicked?.Invoke(this.assetGroup, ActionType.Clicked);
            }
        }
    }
}
