/*
 * Adapter in which every row is a FeatureGroup header shown by a GroupedFeatureHeaderViewHolder.
 * That holder receives both the group click callback and the per-feature one. OnCreateViewHolder
 * ignores the view type and always inflates the group header layout, and binding passes the group
 * at that position to the holder.
 */
using System;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Models;
using SurgeonApp.Droid.ViewHolders;
using Lorlatro.Common.Helpers;
using SurgeonApp.Common.Helpers;
using Lorlatro.Common.Interfaces;
using CommonServiceLocator;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Droid.Adapters
{
	public class GroupedFeatureListAdapter : BaseListAdapter<FeatureGroup>
    {
        Action<Feature, ActionType> groupItemClicked;

		public GroupedFeatureListAdapter(ViewType viewType, Action<FeatureGroup, ActionType> groupHeaderClicked,
		                                 Action<Feature, ActionType> itemClicked) :
			base(viewType, groupHeaderClicked)
        {
            this.viewType = viewType;
            // Kept only to pass to each header holder alongside the group callback.
            groupItemClicked = itemClicked;
        }

        public override void AddEventHandlers()
        {
            ManagerBase<NotificationManager>.Shared.AssetDownloadStatusChanged += StatusChangedHandler;
        }

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			var item = Items[position];
            // Every holder comes from OnCreateViewHolder, so the cast yields a
            // GroupedFeatureHeaderViewHolder.
            var groupHolder = holder as GroupedFeatureHeaderViewHolder;
            groupHolder.Bind(item);
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			return new GroupedFeatureHeaderViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.activity_asset_group_header, parent, false), itemClicked, groupItemClicked);
		}

        public override void RemoveEventHandlers()
        {
            ManagerBase<NotificationManager>.Shared.AssetDownloadStatusChanged -= StatusChangedHandler;
        }

        /// <summary>
        /// Empty body, so status events leave the rows unchanged even while subscribed.
        /// </summary>
        void StatusChangedHandler(object sender, ResourceStatusChangedEventArgs args)
        {
        }
    }
}
