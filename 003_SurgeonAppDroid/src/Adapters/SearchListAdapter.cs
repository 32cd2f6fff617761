/*
 * Shows RecentSearch entries in a RecyclerView with a single view holder type. The delete and icon
 * flags are fixed at construction and passed to every bind, so all rows of one adapter look alike.
 * Each holder gets the click callback given to the constructor.
 */
using System;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using Newtonsoft.Json;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.ViewHolders;

namespace SurgeonApp.Droid.Adapters
{
    public class SearchListAdapter : BaseListAdapter<RecentSearch>, Interfaces.ITag, Interfaces.IEventHandler
    {
        Action<RecentSearch, ActionType> itemClick;
        bool canDelete;
        bool hasIcon;

        public string TAG => "SearchListAdapter";
        public string AnalyticsKey => "";

        public SearchListAdapter(ViewType viewType, Action<RecentSearch, ActionType> itemClick,  bool canDelete, bool hasIcon) : base(viewType, itemClick)
        {
            // The callback is kept in this field as well as in the base class, and
            // OnCreateViewHolder hands this copy to each holder.
            this.itemClick = itemClick;
            this.canDelete = canDelete;
            this.hasIcon = hasIcon;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = Items[position];
            (holder as SearchViewHolder).Bind(item, canDelete, hasIcon);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new SearchViewHolder(
                LayoutInflater.From(parent.Context).Inflate(Resource.Layout.element_search, parent, false), itemClick);
        }

        /// <summary>
        /// Both hooks are empty, so no event handlers are registered or removed.
        /// </summary>
        public override void AddEventHandlers()
        {

        }

        public override void RemoveEventHandlers()
        {

        }
    }
}
