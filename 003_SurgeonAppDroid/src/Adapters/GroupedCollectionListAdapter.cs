/*
 * Adapter that shows CollectionGroup objects as section headers, each followed by its Collection
 * rows, in one flattened list of mixed objects. The Items list here hides the inherited one and is
 * rebuilt lazily from Groups whenever its cache has been cleared. GetItemViewType tags each entry
 * as a header or a collection, so the matching holder is created and bound. In the news view the
 * group headers are left out and only collections appear.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using SurgeonApp.Droid.ViewHolders;
using Lorlatro.Common.Helpers;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.Helpers;

namespace SurgeonApp.Droid.Adapters
{
	public class GroupedCollectionListAdapter : BaseListAdapter<CollectionGroup>
    {
		/// <summary>
		/// Header rows use view type 0 and collection rows use 3.
		/// </summary>
		const int HEADER_VIEW_TYPE = 0;

        /// <summary>
        /// Click callback for collection rows; the group-header callback goes to the base
        /// constructor instead.
        /// </summary>
        Action<Collection, ActionType> assetGroupItemClicked;

        IList<CollectionGroup> groups;
        List<object> _items;
	    protected IList<CollectionGroup> Groups
	    {
		    get
		    {
                return groups;
		    }
            private set
            {
                // Assigning a different list clears the flattened cache, so the next Items read
                // rebuilds it. Assigning the same reference keeps the cache.
                if (groups != value)
                {
				    groups = value;
                    _items = null;
                }
            }
	    }

		protected List<object> Items
		{
			get
			{
				// Example: group A with two collections and group B with one flatten to [A, c1,
				// c2, B, c3], five rows. In ViewNews the headers are skipped, giving three.
				if (_items == null)
				{	
					var list = new List<object>();
					if (Groups != null)
					{
						foreach (CollectionGroup item in Groups)
						{
							if (viewType != ViewType.ViewNews)
							{
								list.Add(item);
							}

							list.AddRange(item.Items);
						}
					}

					_items = new List<object>(list);
				}

				return _items;
			}
            set
            {
                _items = value;
            }
		}

		public GroupedCollectionListAdapter(ViewType viewType, Action<CollectionGroup, ActionType> assetGroupHeaderClicked, Action<Collection, ActionType> itemClicked)
            : base(viewType, assetGroupHeaderClicked)
        {
			this.viewType = viewType;
			this.assetGroupItemClicked = itemClicked;
        }

        ~GroupedCollectionListAdapter()
        {
            RemoveEventHandlers();
        }

		public void SetItems(IList<CollectionGroup> items)
		{
            if (items == null)
			{
				return;
			}
            
            // Clearing the cache here matters when the same list is passed again, because the
            // Groups setter only clears it for a different reference.
            _items = null;
			Groups = items;
            
            NotifyDataSetChanged();
		}

		public override int ItemCount => Items.Count;

        public virtual void ItemChanged(Object index)
        {
            // Looks the object up in the cached flattened list, so it must be a header or
            // collection from the current Items.
            NotifyItemChanged(_items.IndexOf(index));
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder viewHolder;
            
            if (viewType == HEADER_VIEW_TYPE)
            {
                viewHolder = new GroupedCollectionHeaderViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.activity_asset_group_header, parent, false), itemClicked, assetGroupItemClicked);
            }
            else 
            {
                viewHolder = new CollectionListViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.activity_collection_list_row, parent, false), assetGroupItemClicked, ViewType.DownloadedCollection);
            }

            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = Items[position];
            
            if (item is Collection)
            {
                var assetHolder = holder as CollectionListViewHolder;
                assetHolder.Bind((Collection)item, position);    
            }
            else if (item is CollectionGroup)
            {
                var assetGroupHolder = holder as GroupedCollectionHeaderViewHolder;
                assetGroupHolder.AssetGroup = item as CollectionGroup;
            }
        }

        public override int GetItemViewType(int position)
        {
			int rowViewType = HEADER_VIEW_TYPE;
			// Anything that is not a Collection, meaning a CollectionGroup, gets the header type.
			if (!(Items[position] is Collection))
			{
				rowViewType = HEADER_VIEW_TYPE;
			}
			else
			{
				rowViewType = 3;
			}

			return rowViewType;
        }

        public override void RemoveEventHandlers()
        {
            ManagerBase<NotificationManager>.Shared.AssetDownloadStatusChanged -= StatusChangedHandler;
        }

        public override void AddEventHandlers()
        {
            ManagerBase<NotificationManager>.Shared.AssetDownloadStatusChanged += StatusChangedHandler;
        }

		/// <summary>
		/// Empty body, so subscribing through AddEventHandlers changes no rows.
		/// </summary>
		void StatusChangedHandler(object sender, ResourceStatusChangedEventArgs args)
		{
			
		}
    }
}
