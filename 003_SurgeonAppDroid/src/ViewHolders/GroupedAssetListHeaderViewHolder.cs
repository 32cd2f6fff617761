/*
 * Header row for a group of assets, showing a title, a subtitle and a "view all" link when the
 * group has more items. A tap anywhere on the row reaches the callback only when the group holds
 * fewer items than its total count.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;

namespace SurgeonApp.Droid.ViewHolders
{
    public class GroupedAssetListHeaderViewHolder :RecyclerView.ViewHolder, View.IOnClickListener
    {
        private AssetGroup assetGroup;

        readonly Action<AssetGroup, ActionType> assetHeaderClicked;

        TextView ViewAllTextView { get; set; }
        TextView SubTitleTextView { get; set; }
        TextView TitleTextView { get; set; }
        public AssetGroup AssetGroup
        {
            get => assetGroup;
            set {
                assetGroup = value;
                TitleTextView.Text = assetGroup.Title;

                // A blank subtitle is built from the localized format using the shown and total
                // counts; for 5 of 20 items the arguments are "5" and "20". It is stored back on
                // the group, so later binds of the same group reuse it even if the counts change.
                if (string.IsNullOrWhiteSpace(assetGroup.SubTitle) && !string.IsNullOrWhiteSpace(showingLabel)) {
                    assetGroup.SubTitle = string.Format(showingLabel, assetGroup.Items.Count.ToString(), assetGroup.TotalCount.ToString());
                }
                SubTitleTextView.Text = assetGroup.SubTitle;
                ViewAllTextView.Visibility = assetGroup.HasMore ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        /// <summary>
        /// Filled in the constructor; if the resource is empty, no subtitle is generated.
        /// </summary>
        string showingLabel = "";

        public GroupedAssetListHeaderViewHolder(View itemView, Action<AssetGroup, ActionType> assetHeaderClicked) : base(itemView)
        {
            TitleTextView = itemView.FindViewById<TextView>(Resource.Id.grouped_asset_header_title);
            SubTitleTextView = itemView.FindViewById<TextView>(Resource.Id.grouped_asset_header_subTitle);
            ViewAllTextView = itemView.FindViewById<TextView>(Resource.Id.grouped_asset_header_view_all);
            showingLabel = itemView.Context.GetString(Resource.String.grouped_asset_header_item_showing_label);

            itemView.SetOnClickListener(this);
            this.assetHeaderClicked = assetHeaderClicked;
        }

        public void OnClick(View view)
        {
            // With 5 of 20 items loaded the callback fires; with 20 of 20 the tap is ignored.
            // Tapping before AssetGroup is set throws, because assetGroup is null.
            if (assetGroup.TotalCount > assetGroup.Items.Count)
            {
                assetHeaderClicked?.Invoke(assetGroup, ActionType.Clicked);
            }
        }
    }
}
