/*
 * Shows asset groups in a RecyclerView as one flat run of rows: a header row for each group,
 * followed by that group's asset items. The Items getter builds the flat list lazily from
 * AssetGroups and caches it in _items, and assigning new groups clears that cache so the next read
 * rebuilds it. Header rows get a GroupedAssetListHeaderViewHolder here, while the base adapter
 * creates asset rows. During binding the adapter records which asset each holder shows, so a
 * reused holder's old download progress listener can be removed first. ItemChanged locates an
 * asset's row by Id and caches that index on the asset.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.ViewHolders;
using SurgeonApp.Common.Models;
using SurgeonApp.Droid.Interfaces;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;


namespace SurgeonApp.Droid.Adapters
{
    public class GroupedAssetListAdapter : BaseAssetListAdapter
    {
        readonly System.Action<AssetGroup, ActionType> assetGroupHeaderClicked;
        /// <summary>
        /// Maps each holder to the asset it last displayed; this file only adds or overwrites
        /// entries.
        /// </summary>
        readonly Dictionary<RecyclerView.ViewHolder, AssetItem> boundAssets = new Dictionary<RecyclerView.ViewHolder, AssetItem>();

        private IList<AssetGroup> assetGroups;
        protected IList<AssetGroup> AssetGroups
        {
            get { return assetGroups; }
            private set
            {
                // Only a different list reference clears the cached rows; assigning the same list
                // again keeps the existing flat list.
                if (assetGroups != value)
                {
                    assetGroups = value;
                    _items = null;
                }
            }
        }

        List<object> _items;
        protected List<object> Items
        {
            get
            {
				// Example: group A with items a1 and a2 plus group B with b1 gives [A, a1, a2, B,
				// b1], five rows; in ShortList mode the headers are left out, giving [a1, a2, b1].
				if (_items == null)
				{
					var items = new List<object>();
					if (AssetGroups != null)
					{
						foreach (var group in AssetGroups)
						{
                            if (this.viewType != ViewType.ShortList)
                            {
								items.Add(group);
                            }
							items.AddRange(group.Items);
						}
					}
					_items = new List<object>(items);
				}

				return _items;
            }
            set
            {
                _items = value;
            }
        }

        public GroupedAssetListAdapter(ViewType viewType, System.Action<AssetGroup, ActionType> assetGroupHeaderClicked, System.Action<AssetItem, ActionType> itemClicked)
			:base(viewType, itemClicked)
        {
			this.assetGroupHeaderClicked = assetGroupHeaderClicked;
        }
		public void SetItems(IList<AssetGroup> items)
		{
			// A null argument keeps the current groups and rows and sends no notification.
			if (items == null)
				return;
			
			// Cleared here too, because the AssetGroups setter only clears the cache when the
			// reference differs.
			this._items = null;            
			AssetGroups = items;
			NotifyDataSetChanged();
		}

		public override int ItemCount
		{
			get { return Items.Count; }
		}

		public virtual void ItemChanged(object index)
		{
			// Looks the object up in the cached flat rows, so either a group or an asset instance
			// held in those rows can be passed.
			base.NotifyItemChanged(this._items.IndexOf(index));
		}

		#region implemented abstract members of BaseAssetListAdapter

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int rowViewType)
		{
			RecyclerView.ViewHolder myholder = null;
			if (rowViewType == (int)AssetListViewType.Header)
			{
				var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_assetgroup_header, parent, false);
				myholder = new GroupedAssetListHeaderViewHolder(view, assetGroupHeaderClicked);
			}
			else
			{
				myholder = base.OnCreateViewHolder(parent, rowViewType);
			}
			return myholder;
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
            object item = Items[position];
            if (item is Lorlatro.Common.Models.AssetItem)
            {
                AssetItem model = (item as AssetItem);
				// If this holder showed an asset before, that asset's download progress listener
				// is removed first, so its progress no longer reaches the reused row.
				if (holder != null && boundAssets.TryGetValue(holder, out var assetItem))
				{
					DownloadManager.Shared.RemoveProgressListenerForAsset(assetItem.Id);
				}
				(holder as AssetListItemViewHolder).Bind(model, position);
				boundAssets[holder] = model;
			}
            else if(item is AssetGroup)
			{
				AssetGroup model = (item as AssetGroup);
				(holder as GroupedAssetListHeaderViewHolder).AssetGroup = model;
			}
		}

		public override int GetItemViewType(int position)
		{
			// Any row that is not an AssetItem, meaning a group header, maps to Header; assets map
			// to VideoItem or DocumentItem by AudioVideoType, and that type selects the base
			// adapter's layout.
			var rowViewType = (int)AssetListViewType.Header;

            var model = Items[position] as AssetItem;
            if (model == null)
			{
				rowViewType = (int)AssetListViewType.Header;
            }
			else
			{
				rowViewType = model.AudioVideoType ? (int)AssetListViewType.VideoItem : (int)AssetListViewType.DocumentItem;
			}
			return rowViewType;
		}
		public override void RemoveItem(AssetItem item)
		{
		}

		public override void AddItem(AssetItem item)
		{
		}

		/// <summary>
		/// item.Position acts as a cached row index. A value of -1 means unknown and triggers a
		/// linear scan of the flat rows by Id; for example, an asset sitting in row 3 behind a
		/// header gets Position 3.
		/// </summary>
		public override void ItemChanged(AssetItem item)
		{
			if (_items != null)
			{
				if(item.Position == -1)
				{
					var index = 0;
					// The index counts every object in the flat list, headers included, so it
					// matches the RecyclerView position; the break happens before the increment.
					foreach (var _item in _items)
					{
						if (_item is AssetItem model)
						{
							if (model.Id == item.Id)
							{
								item.Position = index;
								break;
							}
						}
						index++;
					}
				}
				// If no matching Id was found, Position stays -1 and no row is notified.
				if (item.Position >= 0)
					base.NotifyItemChanged(item.Position);
			}
		}

		#endregion
	}
}
