/*
 * Asset list adapter that takes its download-event handling from BaseAssetListAdapter. It creates
 * the same plain or video cell holders and adds binding. Each AssetListItemViewHolder is bound to
 * the item at its position after the progress listener of the item it showed earlier has been
 * removed.
 */
using System;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using SurgeonApp.Droid.ViewHolders;
using Lorlatro.Common.Helpers;
using SurgeonApp.Common.Managers;
using System.Linq;

namespace SurgeonApp.Droid.Adapters
{
    public class ResourceItemAdapter : BaseAssetListAdapter
    {
        public ResourceItemAdapter(ViewType viewType, Action<AssetItem, ActionType> assetItemClicked)
            : base(viewType, assetItemClicked)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder viewHolder;
            if (viewType == (int)ViewHolderViewType.AssetListCell)
            {
                viewHolder = new AssetListItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.activity_asset_list_cell, parent, false), itemClicked, this.viewType);
            }
            else 
            {
                viewHolder = new AssetListItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.activity_asset_list_video_cell, parent, false), itemClicked, this.viewType);
            }

            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
			var assetItemViewHolder = holder as AssetListItemViewHolder;

            if (assetItemViewHolder != null)
            {
                // OldPosition is -1 for a holder with no earlier position. Otherwise the old
                // item's DownloadManager listener is detached, so progress for that item stops
                // reaching this reused row.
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
                assetItemViewHolder.Bind(item, position);
            }
        }
    }
}
