/*
 * Extends the asset list with a trailing view more row. When the base adapter is flagged as
 * showing more items, the last position reports the VIEW_MORE view type and gets a
 * ViewMoreViewHolder wired to the view more callback. Every other position and view type is left
 * to the base adapter.
 */
using System;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Droid.ViewHolders;

namespace SurgeonApp.Droid.Adapters
{
    public class SearchAssetListAdapter : AssetListAdapter
    {
        public SearchAssetListAdapter(ViewType viewType, Action<AssetItem, ActionType> assetItemClicked, Action viewMoreClicked) : base(viewType, assetItemClicked)
        {
            this.viewMoreClicked = viewMoreClicked;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder viewHolder;

            if (viewType == (int)LIST_ITEM_VIEW_TYPE.VIEW_MORE)
            {
                viewHolder = new ViewMoreViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.element_view_more, parent, false), viewMoreClicked);
            }
            else
            {
                viewHolder = base.OnCreateViewHolder(parent, viewType);
            }

            return viewHolder;
        }

        public override int GetItemViewType(int position)
        {
            // Only the last row is checked, because that is where SetItems appends the MoreItem
            // placeholder when more results can be loaded. With five rows and the flag set,
            // position 4 becomes the view more row.
            if (_displayingViewMoreItems && position == Items.Count() - 1)
            {
                return (int)LIST_ITEM_VIEW_TYPE.VIEW_MORE;
            }
            else
            {
                return base.GetItemViewType(position);
            }
        }
    }
}
