/*
 * Adapter for rows of Collection objects, using either a caller-chosen layout or the default
 * collection row inside a CollectionListViewHolder. Rebinding a reused holder first drops the
 * DownloadManager progress listener of the collection it showed before, then binds the new one.
 * Status events for collections from the shared NotificationManager are applied on the UI thread.
 * The news list gains or loses rows, and other lists redraw the affected row.
 */
using System;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Lorlatro.Common.Models;
using Lorlatro.Common.Interfaces;
using CommonServiceLocator;
using SurgeonApp.Droid.ViewHolders;
using Lorlatro.Common.Helpers;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.Helpers;
using System.Linq;

namespace SurgeonApp.Droid.Adapters
{
    public class CollectionListItemAdapter : BaseListAdapter<Collection>
    {
		/// <summary>
		/// Layout resource id for rows; 0 selects the default collection row layout.
		/// </summary>
		int _layoutResource;

		public CollectionListItemAdapter(ViewType viewType, Action<Collection, ActionType> assetItemClicked, int layoutResource = 0):
            base(viewType, assetItemClicked)
        {
			_layoutResource = layoutResource;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
			var collectionItemHolder = holder as CollectionListViewHolder;

            if (collectionItemHolder != null)
            {
                // OldPosition is -1 when the holder has no earlier position. Otherwise the
                // progress listener of the collection previously at that position is removed, so
                // it stops reporting to this recycled row.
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
                collectionItemHolder.Bind(item, position);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder viewHolder;
			if (_layoutResource != 0)
			{
				// Holders always get ViewType.DownloadedCollection, whatever view type the adapter
				// itself was given.
				viewHolder = new CollectionListViewHolder(LayoutInflater.From(parent.Context).Inflate(_layoutResource, parent, false), itemClicked, ViewType.DownloadedCollection);
			}
			else
			{
				viewHolder = new CollectionListViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.activity_collection_list_row, parent, false), itemClicked, ViewType.DownloadedCollection);
			}

            return viewHolder;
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

			if (args.Item is Collection)
			{
				AssetDownloadStatusChanged(args.DownloadStatus, args.Item as Collection);
			}
        }

        protected void AssetDownloadStatusChanged(DownloadStatus status, Collection collection)
        {
            ServiceLocator.Current.GetInstance<IDevice>().InvokeOnUiThread(() =>
              {
                  switch (status)
                  {
                      case DownloadStatus.Downloaded:
                      case DownloadStatus.Downloading:
                          {
                              if (viewType == ViewType.ViewNews)
                              {
                                  // In the news list both Downloading and Downloaded add the row,
                                  // and the Id check keeps a collection from appearing twice.
                                  // Example: a second event for Id 12 while a row with Id 12
                                  // exists adds nothing.
                                  if (!Items.Any(i => i != null && i.Id == collection.Id))
                                  {
                                      AddItem(collection);
                                  }
                              }
                              else
                              { 
				    ItemChanged(collection);
                              }
                          }
                          break;
                      // Unknown takes the collection out of the news list; other lists only redraw
                      // it.
                      case DownloadStatus.Unknown:
                          {
                              if (viewType == ViewType.ViewNews)
                              {
                                  RemoveItem(collection);
                              }
                              else 
                              {
				    ItemChanged(collection);
                              }
                          }
                          break;
                      // Waiting and paused leave rows unchanged, and an error redraws the row.
                      case DownloadStatus.WAITING:
                          break;
                      case DownloadStatus.Paused:
                          break;
                      case DownloadStatus.Errored:
                          ItemChanged(collection);
                          break;
                  }
              });   
        }
       
    }
}
