/*
 * Shows a FeatureGroup header with a title, a subtitle and a view-all label, and hosts a nested
 * RecyclerView that lists the group's items. The list uses a FeatureListItemAdapter that each
 * holder creates once and reuses on later Bind calls. A click on the header reports the bound
 * group through GroupClicked, and item clicks go to the adapter as ItemClicked.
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
using Android.Support.V4.Content;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.ViewModels;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.View.Menu;
using Android.Util;
using ImageViews.Photo;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.Helpers;
using Color = Android.Graphics.Color;

namespace SurgeonApp.Droid.ViewHolders
{
    public class GroupedFeatureHeaderViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        readonly Action<FeatureGroup, ActionType> GroupClicked;
        readonly Action<Feature, ActionType> ItemClicked;

        /// <summary>
        /// A single empty char sequence shared by all instances, used to clear the title's
        /// formatted text.
        /// </summary>
        static Java.Lang.ICharSequence empty = new Java.Lang.String("");

        Context context;

        RelativeLayout Layout { get; set; }
        TextView ViewAllTextView { get; set; }
        TextView SubTitleTextView { get; set; }
        TextView TitleTextView { get; set; }

        FeatureGroup Group;
        RecyclerView recyclerView;
        FeatureListItemAdapter _adapter;
        /// <summary>
        /// Setting null on an existing adapter removes its event handlers; setting a non-null value
        /// adds handlers to the new adapter.
        /// </summary>
        protected FeatureListItemAdapter adapter
        {
            get { return _adapter; }
            set
            {
                if (value == null && _adapter != null)
                {
                    _adapter?.RemoveEventHandlers();
                    _adapter = value;
                    return;
                }
                _adapter = value;
                _adapter?.AddEventHandlers();
            }
        }
        string showingLabel = "";

        public GroupedFeatureHeaderViewHolder(View itemView, Action<FeatureGroup, ActionType> groupClicked, Action<Feature, ActionType> itemClicked) : base(itemView)
        {
            context = itemView.Context;

            Layout = itemView.FindViewById<RelativeLayout>(Resource.Id.collection_header_layout);
            TitleTextView = itemView.FindViewById<TextView>(Resource.Id.collection_header_title);
            SubTitleTextView = itemView.FindViewById<TextView>(Resource.Id.collection_header_subtitle);
            ViewAllTextView = itemView.FindViewById<TextView>(Resource.Id.collection_header_label);
            recyclerView = itemView.FindViewById<RecyclerView>(Resource.Id.collectionRecyclerView);
            showingLabel = itemView.Context.GetString(Resource.String.featured_collection_showing_label);

            itemView.SetOnClickListener(this);

            GroupClicked = groupClicked;
            ItemClicked = itemClicked;
        }

        public void Bind(FeatureGroup item)
        {
            Group = item;

            // Both the plain and the formatted text are reset before the new title is set.
            TitleTextView.Text = "";
            TitleTextView.TextFormatted = empty;
            TitleTextView.Text = item.Title;

            Layout.Visibility = ViewStates.Visible;

            ViewAllTextView.Visibility = ViewStates.Gone;

            // The format gets the number of items as its first argument and TotalCount as its
            // second, so 5 items of 20 pass "5" and "20". The result is written back into the
            // model, so later binds reuse it.
            if (string.IsNullOrWhiteSpace(item.SubTitle) && !string.IsNullOrWhiteSpace(showingLabel))
            {
                item.SubTitle = string.Format(showingLabel, item.Items.Count().ToString(), item.TotalCount.ToString());
            }
            SubTitleTextView.Text = item.SubTitle;

            // Groups that display the header only keep the view-all label hidden, because it was
            // set to Gone above.
            if (!item.DisplayHeaderOnly)
            {
                ViewAllTextView.Visibility = item.HasMore ? ViewStates.Visible : ViewStates.Gone;
            }

            recyclerView.HasFixedSize = true;
            // The adapter is created only on the first bind; later binds replace its items through
            // SetItems.
            if (adapter == null)
            {
                adapter = new FeatureListItemAdapter(ViewType.FeaturedItem, ItemClicked);
            }
            adapter.SetItems(item.Items, false);

            // A new layout manager is set on each bind, with its orientation taken from the group.
            recyclerView.SetLayoutManager(new LinearLayoutManager(context, item.LayoutOrientation, false));
            recyclerView.SetAdapter(adapter);
        }

        public void OnClick(View v)
        {
            // Reports whichever group was bound last.
            GroupClicked?.Invoke(Group, ActionType.Clicked);
        }
    }
}
