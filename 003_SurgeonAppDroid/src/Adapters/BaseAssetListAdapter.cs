/*
 * Base RecyclerView adapter for lists of AssetItem rows. It picks a plain or audio/video cell
 * layout for each row and keeps rows in step with download status events from the shared
 * NotificationManager. GetItemViewType tags each position from the item's AudioVideoType flag, and
 * OnCreateViewHolder turns that tag into the matching inflated layout wrapped in an
 * AssetListItemViewHolder. Once AddEventHandlers has run, each status change for an AssetItem goes
 * to AssetDownloadStatusChanged. That method adds, removes or redraws the row, depending on the
 * status and on whether this is the news list.
 */
using System;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using SurgeonApp.Droid.ViewHolders;
using Lorlatro.Common.Interfaces;
using CommonServiceLocator;
using System.Linq;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.Helpers;

namespace SurgeonApp.Droid.Adapters
{
    public abstract class BaseAssetListAdapter : BaseListAdapter<AssetItem>
    {
        protected BaseAssetListAdapter(ViewType viewType, Action<AssetItem, ActionType> itemClicked)
            : base(viewType, itemClicked)
        {
            // Kept in the inherited fields so OnCreateViewHolder can hand the same view type and
            // click callback to every view holder it creates.
            this.viewType = viewType;
            this.itemClicked = itemClicked;
        }

        ~BaseAssetListAdapter()
        {
            // Detaches from the shared NotificationManager event when the adapter is finalized.
            // RemoveEventHandlers is public, so callers can also detach earlier.
            RemoveEventHandlers();
        }

	    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
	    {
	        RecyclerView.ViewHolder viewHolder;
	        // Any view type other than AssetListCell, including AssetListVideoView, falls through
	        // to the video cell layout.
	        if (viewType == (int) ViewHolderViewType.AssetListCell)
		    {
                viewHolder = new AssetListItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.activity_asset_list_cell, parent, false), this.itemClicked, this.viewType);
            }
            else 
		    {
                viewHolder = new AssetListItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.activity_asset_list_video_cell, parent, false), this.itemClicked, this.viewType);
            }
            return viewHolder;
	    }

		//need this til android supports 'is' switch statement
		public override int GetItemViewType(int position)
		{
			// ElementAt walks Items by position; a null entry is allowed and gets the plain cell.
			AssetItem assetItem = Items.ElementAt(position);
		
			if (assetItem == null)
			{
                return (int) ViewHolderViewType.AssetListCell;	
			}

            // Example: an item with AudioVideoType false gets AssetListCell, while one with it
            // true gets AssetListVideoView, which OnCreateViewHolder maps to the video cell
            // layout.
            if (!assetItem.AudioVideoType)
			{
                return (int)ViewHolderViewType.AssetListCell;				
			}
		
            return (int)ViewHolderViewType.AssetListVideoView;		
		}

		public override void AddEventHandlers()
		{
            ManagerBase<NotificationManager>.Shared.AssetDownloadStatusChanged += AssetStatusChangedHandler;
        }

        public override void RemoveEventHandlers()
        {
			ManagerBase<NotificationManager>.Shared.AssetDownloadStatusChanged -= AssetStatusChangedHandler;
        }

        void AssetStatusChangedHandler(object sender, ResourceStatusChangedEventArgs args)
        {
			if (args == null)
			{
				return;
			}

			// Events about other kinds of items, such as collections, are ignored by this adapter.
			if (args.Item is AssetItem)
			{
				AssetDownloadStatusChanged(args.DownloadStatus, args.Item as AssetItem);
			}
        }

        protected virtual void AssetDownloadStatusChanged(DownloadStatus status, AssetItem assetItem)
        {
            // The whole switch runs inside the callback given to the device service's
            // InvokeOnUiThread, so list edits and adapter notifications do not run on whatever
            // thread raised the event.
            ServiceLocator.Current.GetInstance<IDevice>().InvokeOnUiThread(() =>
              {
                  switch (status)
                  {
                      case DownloadStatus.Downloaded:
                      case DownloadStatus.Downloading:
                          {
                              // The news list holds only downloaded items, so a finished
                              // download inserts the row there, while other lists just
                              // redraw it.
                              if (viewType == ViewType.ViewNews)
                              {
                                  if (status == DownloadStatus.Downloaded)
                                  {
                                      AddItem(assetItem);
                                  }
                              }
                              else 
                              {
				    ItemChanged(assetItem);
                              }
                          }
                          break;
                      // Unknown status takes the row out of the news list; other lists only redraw
                      // it.
                      case DownloadStatus.Unknown:
                          {
                              if (viewType == ViewType.ViewNews)
                              {
                                  RemoveItem(assetItem);
                              }
                              else 
                              {
				    ItemChanged(assetItem);
                              }
                          }
                          break;
                      // Waiting and paused states leave the row as it is.
                      case DownloadStatus.WAITING:
                          break;
                      case DownloadStatus.Paused:
                          break;
                      case DownloadStatus.Errored:
                          ItemChanged(assetItem);
                          break;
                  }
              });
        }
    }
}
