/*
 * Shows Collection items as cards in a RecyclerView, using one view holder type for every row.
 * Each card uses the layout passed to the constructor, or element_collection_card when none was
 * given, and receives the click callback held by the base adapter. Binding passes the item and its
 * position to the card holder.
 */
using System;
using System.Linq;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Droid.ViewHolders;

namespace SurgeonApp.Droid.Adapters
{
    public class CollectionListAdapter : BaseListAdapter<Collection>, Interfaces.ITag
    {
        private int _layoutResource;

        public string TAG => "CollectionsListAdapter";
        public string AnalyticsKey => "";

        /// <summary>
        /// A layoutResource of 0 means no custom layout, so OnCreateViewHolder falls back to the
        /// default card layout.
        /// </summary>
        public CollectionListAdapter(Action<Collection, ActionType> itemClick, int layoutResource = 0) : base(ViewType.ListCollection, itemClick)
        {
            _layoutResource = layoutResource;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = Items.ElementAt(position);

            (holder as CollectionCardViewHolder).Bind(item, position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder viewHolder;
            if (_layoutResource != 0)
            {
                viewHolder = new CollectionCardViewHolder(LayoutInflater.From(parent.Context).Inflate(_layoutResource, parent, false), itemClicked);
            }
            else
            {
                viewHolder = new CollectionCardViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.element_collection_card, parent, false), itemClicked);
            }
            return viewHolder;
        }

        public override int ItemCount => Items.Count();

        /// <summary>
        /// Both hooks are empty, so this adapter registers and removes no event handlers.
        /// </summary>
        public override void AddEventHandlers()
        {

        }

        public override void RemoveEventHandlers()
        {

        }
    }
}
