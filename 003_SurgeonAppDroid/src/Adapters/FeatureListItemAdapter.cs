/*
 * Adapter for a list of Feature items that mixes collection, document and video rows, choosing a
 * layout for each row. It also keeps rows in step with download status events from the shared
 * NotificationManager. GetItemViewType sorts each Feature into a FeatureListViewType value, and
 * OnCreateViewHolder maps that value to an inflated layout wrapped in FeatureListItemViewHolder.
 * Rebinding a holder drops the DownloadManager progress listener of its previous item before
 * binding the new one.
 */
using Android.Support.V7.Widget;
using System;
using Android.Content;
using Android.Views;
using SurgeonApp.Droid.ViewHolders;
using Lorlatro.Common.Models;
using Lorlatro.Common.Helpers;
using SurgeonApp.Droid.Interfaces;
using Lorlatro.Common.Interfaces;
using CommonServiceLocator;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.Helpers;
using System.Linq;

namespace SurgeonApp.Droid.Adapters
{
	public class FeatureListItemAdapter : BaseListAdapter<Feature>, ITag
    {
		int _layoutResource;
        /// <summary>
        /// ITag Implementation
        /// </summary>
		public string TAG => "FeatureListItemAdapter";
		public string AnalyticsKey => "";

		public FeatureListItemAdapter(ViewType viewType, Action<Feature, ActionType> itemClick, int layoutResource = 0)
			: base(viewType, itemClick)
        {
			_layoutResource = layoutResource;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
		    var assetItemHolder = holder as FeatureListItemViewHolder;
		    if (assetItemHolder != null)
		    {
		        // OldPosition is -1 when there is no earlier position. Otherwise the listener for
		        // the feature that was there is removed, so its progress no longer reaches this
		        // reused row.
		        if (holder.OldPosition >= 0)
		        {
		            //remove the progress listeneres on view rebind
					var tmpItem = Items[holder.OldPosition];
		            if (tmpItem != null)
		            {
						ManagerBase<DownloadManager>.Shared.RemoveProgressListenerForAsset(tmpItem.Id);
		            }
		        }

                var item = Items.ElementAt(position);
		        assetItemHolder.Bind(item, position);
		    }
        }

        /// <summary>
        /// These numbers are what GetItemViewType returns and what OnCreateViewHolder switches on
        /// as the literals 1, 2 and 3.
        /// </summary>
        public enum FeatureListViewType
        {
            Header = 0,
            DocumentItem = 1,
            VideoItem = 2,
            CollectionItem = 3
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder viewHolder;
            switch (viewType)
            {
                case 3:
                    viewHolder = new FeatureListItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.activity_collection_list_row, parent, false), itemClicked);
                    break;
                case 1:
                // Header (0) and any unexpected value fall to the plain asset cell, the same as
                // DocumentItem.
                default:
                    viewHolder = new FeatureListItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.activity_asset_list_cell, parent, false), itemClicked);
                    break;
                case 2:
                    viewHolder = new FeatureListItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.activity_asset_list_video_cell, parent, false), itemClicked);
                    break;
            }

            return viewHolder;
        }

        //need this til android supports 'is' switch statement
        public override int GetItemViewType(int position)
	    {
            var featureItem = Items[position];

            int viewItemType;
            // A null entry counts as a header. The checks run in order, so a Collection-type
            // feature is never tested with IsDocument. Example: a non-null, non-collection feature
            // for which IsDocument is false gets VideoItem (2) and the video cell layout.
            if (featureItem == null)
            {
                viewItemType = (int) FeatureListViewType.Header;
            }
            else if (featureItem.FeatureItemType == FeatureItemType.Collection)
            {
                viewItemType = (int)FeatureListViewType.CollectionItem;
            }
            else if (featureItem.IsDocument())
            {
                viewItemType = (int)FeatureListViewType.DocumentItem;
            }
            else
            {
                viewItemType = (int)FeatureListViewType.VideoItem;
            }

            return viewItemType;
        }

        public override void AddEventHandlers()
        {
            ManagerBase<NotificationManager>.Shared.AssetDownloadStatusChanged += StatusChangedHandler;
        }

        public override void RemoveEventHandlers()
        {
            ManagerBase<NotificationManager>.Shared.AssetDownloadStatusChanged -= StatusChangedHandler;
        }

        void StatusChangedHandler(object sender, ResourceStatusChangedEventArgs args)
        {
			if (args == null)
			{
				return;
			}

			// The status switch runs inside the callback given to InvokeOnUiThread, and args.Item
			// is cast to Feature there for each branch.
			ServiceLocator.Current.GetInstance<IDevice>().InvokeOnUiThread(() =>
			{
                    switch (args.DownloadStatus)
				{
					case DownloadStatus.Downloaded:
					case DownloadStatus.Downloading:
					{
							// In the news list both Downloading and Downloaded add the row,
							// skipped when a row with the same Id is already present.
							if (viewType == ViewType.ViewNews)
							{
                                if (!Items.Any(i => i != null && i.Id == (args.Item as Feature)?.Id))
                                    AddItem(args.Item as Feature);
							}
							else
							{
                                ItemChanged(args.Item as Feature);
							}
						}
						break;
					// Unknown removes the feature from the news list; other lists redraw it.
					case DownloadStatus.Unknown:
					{
							if (viewType == ViewType.ViewNews)
							{
                                RemoveItem(args.Item as Feature);
							}
							else
							{
                                ItemChanged(args.Item as Feature);
							}
						}
						break;
					// Waiting and paused are ignored, and an error redraws the row.
					case DownloadStatus.WAITING:
						break;
					case DownloadStatus.Paused:
						break;
					case DownloadStatus.Errored:
                        ItemChanged(args.Item as Feature);
						break;
				}
			});
		}
    }
}
