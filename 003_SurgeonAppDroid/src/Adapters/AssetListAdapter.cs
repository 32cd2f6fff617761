/*
 * Extends BaseAssetListAdapter with binding for asset rows and with single-row refresh when an
 * asset changes. Before a recycled asset row is bound to a new position, the download progress
 * listener for the asset it last showed is removed through DownloadManager. The new item is then
 * handed to the holder's Bind.
 */
using System;
using System.Linq;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.ViewHolders;

namespace SurgeonApp.Droid.Adapters
{
    public class AssetListAdapter : BaseAssetListAdapter
    {
        public AssetListAdapter(ViewType viewType, Action<AssetItem, ActionType> assetItemClicked) : base(viewType, assetItemClicked) { }


        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            LogManager.Shared.Info($"Binding holder {holder.Class.Name} at position {position}");

            // Only asset row holders are bound here. A holder of any other type is left as it was
            // created.
            if (holder is AssetListItemViewHolder)
            {
                // OldPosition is -1 when the holder had no earlier position, so the listener
                // cleanup runs only for a holder that showed another row before this bind.
                if (holder?.OldPosition >= 0)
                {
                    var item = Items[holder.OldPosition];
                    if (item != null)
                        DownloadManager.Shared.RemoveProgressListenerForAsset(item.Id);
                }
                var item2 = Items.ElementAt(position);

                (holder as AssetListItemViewHolder).Bind(item2, position);
            }
        }

        /// <summary>
        /// If the item is not in the list, IndexOf returns -1 and no row is notified.
        /// </summary>
        public override void ItemChanged(AssetItem item)
        {
            if (Items != null)
            {
                var index = Items.IndexOf(item);
                if (index >= 0)
                    NotifyItemChanged(index);
            }
        }
    }
}
