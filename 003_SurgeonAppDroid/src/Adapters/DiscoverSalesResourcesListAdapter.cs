/*
 * Feeds a RecyclerView with sales resource sections, with one SalesResourceItemViewHolder per row
 * bound to its section item. The item list is copied whenever it is assigned, and the view is told
 * to refresh. Later changes to the caller's collection therefore do not appear until SetItems is
 * called again. Rows use the layout id given to the constructor, or a fixed default layout when
 * that id is 0, and every row reports the same view type. Taps go through the holder to the click
 * callback supplied at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using SurgeonApp.Droid.ViewHolders;
using SurgeonApp.Common.Models;
using GalaSoft.MvvmLight.Helpers;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;

namespace SurgeonApp.Droid.Adapters
{
	public class DiscoverSalesResourcesListAdapter : RecyclerView.Adapter, Interfaces.ITag
	{
		/// <summary>
		/// Backing store for Items; it holds a private copy, never the caller's sequence.
		/// </summary>
		IEnumerable<SalesResourceSectionItem> _items;
		readonly Activity activity;
		private int _layoutResource = 0;
		readonly System.Action<SalesResourceSectionItem, ActionType> itemClicked;
		public string TAG
		{
			get
			{
				return "DiscoverSalesResourcesListAdapter";
			}
		}

		public string AnalyticsKey
		{
			get
			{
				return "";
			}
		}

		public IEnumerable<SalesResourceSectionItem> Items
		{
			get
			{
				if (_items == null)
				{
					_items = new List<SalesResourceSectionItem>();
				}
				return _items;
			}
			// Copies the incoming sequence into a new list, or makes an empty list for null, and
			// then calls NotifyDataSetChanged, so the constructor's assignment also triggers a
			// refresh.
			private set
			{
				if (value == null)
				{
					_items = new List<SalesResourceSectionItem>();
				}
				else
				{
					_items = new List<SalesResourceSectionItem>(value);
				}

				NotifyDataSetChanged();
			}
		}

		public virtual void SetItems(IEnumerable<SalesResourceSectionItem> items)
		{
			this.Items = items;
		}

		public DiscoverSalesResourcesListAdapter(Activity activity, IEnumerable<SalesResourceSectionItem> items, System.Action<SalesResourceSectionItem, ActionType> itemClicked, int layoutResource = 0)
		{
            this.itemClicked = itemClicked;
			this.activity = activity;
			_layoutResource = layoutResource;
			Items = items;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			RecyclerView.ViewHolder myHolder;
			// A layout id of 0 means none was supplied and selects the default row layout; both
			// branches build the same holder type with the same click callback.
			if (_layoutResource != 0)
			{
				var view = LayoutInflater.From(parent.Context).Inflate(this._layoutResource, parent, false);
                myHolder = new SalesResourceItemViewHolder(view, itemClicked);
			}
			else 
			{
                var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_discoversalesresourceguide, parent, false);
                myHolder = new SalesResourceItemViewHolder(view, itemClicked);
            }
			return myHolder;
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
            // Position comes from RecyclerView and lies in 0..ItemCount-1, the count of the copied
            // list, so ElementAt indexes that copy.
            var item = this.Items.ElementAt(position);
            (holder as SalesResourceItemViewHolder).BindSalesResourceSection(item);
		}

		enum WhatsNewItemListViewType
		{
			DocumentItem,
			VideoItem,
			Guide,
			SalesResource
		}


		/// <summary>
		/// Always returns SalesResource, so RecyclerView keeps a single pool of holders that every
		/// row shares.
		/// </summary>
		public override int GetItemViewType(int position)
		{
            return (int)WhatsNewItemListViewType.SalesResource;
		}

		public override int ItemCount
		{
			get
			{
				return Items.Count();
			}
		}
	}
}
