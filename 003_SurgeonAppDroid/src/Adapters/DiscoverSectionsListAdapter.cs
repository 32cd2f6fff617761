/*
 * Feeds a RecyclerView with asset items and chooses each row's layout by whether the item is an
 * audio/video asset. GetItemViewType classifies each position as VideoItem or DocumentItem.
 * OnCreateViewHolder then uses that type to inflate a sticker, video sticker or guide layout,
 * unless the constructor received a non-zero layout id, which overrides all of them. Every row
 * gets a WhatsNewItemViewHolder wired to the click callback and is filled through BindAsset. Each
 * SetItems call copies the items into a new list and refreshes the view.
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
	public class DiscoverSectionsListAdapter : RecyclerView.Adapter, Interfaces.ITag
	{
		/// <summary>
		/// Passed unchanged to every holder created, so all rows report taps to the same callback.
		/// </summary>
		System.Action<AssetItem, ActionType> itemClicked;
		public string TAG
		{
			get
			{
				return "DiscoverSectionsListAdapter";
			}
		}

		public string AnalyticsKey
		{
			get
			{
				return "";
			}
		}

		IEnumerable<AssetItem> _items;
		protected IEnumerable<AssetItem> Items
		{
			get
			{
				if (_items == null)
				{
					_items = new List<AssetItem>();
				}
				return _items;
			}
			// Null becomes an empty list and anything else is copied; NotifyDataSetChanged follows
			// either way, so the constructor's assignment also refreshes.
			private set
			{
				if (value == null)
				{
					_items = new List<AssetItem>();
				}
				else
				{
					_items = new List<AssetItem>(value);
				}

				NotifyDataSetChanged();
			}
		}

        private readonly Activity activity;
        private int _layoutResource = 0;

        public virtual void SetItems(IEnumerable<AssetItem> items)
        {
            this.Items = items;
        }

        public DiscoverSectionsListAdapter(Activity activity, IEnumerable<AssetItem> items, System.Action<AssetItem, ActionType> itemClicked, int layoutResource = 0)
        {
            this.activity = activity;
            this._layoutResource = layoutResource;
            this.itemClicked = itemClicked;
            Items = items;
        }



		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			RecyclerView.ViewHolder myHolder;
			// A non-zero layout id from the constructor wins over the view type, so every row then
			// uses that single layout.
			if (_layoutResource != 0)
			{
				var view = LayoutInflater.From(parent.Context).Inflate(this._layoutResource, parent, false);
                myHolder = new WhatsNewItemViewHolder(view, itemClicked);
			}
			else if (viewType == (int)WhatsNewItemListViewType.DocumentItem)
			{
                var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_sticker, parent, false);
                myHolder = new WhatsNewItemViewHolder(view, itemClicked);
			}
			else if (viewType == (int)WhatsNewItemListViewType.VideoItem)
			{
                var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_videosticker, parent, false);
                myHolder = new WhatsNewItemViewHolder(view, itemClicked);

			}
			else
			{
                // Fallback layout for any view type other than the two handled above.
                var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_discoverguide, parent, false);
                myHolder = new WhatsNewItemViewHolder(view, itemClicked);
            }
			return myHolder;
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
            var item = this.Items.ElementAt(position);
            (holder as WhatsNewItemViewHolder).BindAsset(item);
		}

		enum WhatsNewItemListViewType
		{
			DocumentItem,
			VideoItem,
			Guide
		}

		public override int GetItemViewType(int position)
		{
			// Starts as DocumentItem, so a null item or one with AudioVideoType false gets the
			// document layout; only a non-null item with AudioVideoType true becomes VideoItem.
			WhatsNewItemListViewType 
             itemViewType = WhatsNewItemListViewType.DocumentItem;
            var item = this.Items.ElementAt(position);
            if(item != null)
            {
    			if (item.AudioVideoType)
    			{
    				itemViewType = WhatsNewItemListViewType.VideoItem;
    			}
            }
			return (int)itemViewType;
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
