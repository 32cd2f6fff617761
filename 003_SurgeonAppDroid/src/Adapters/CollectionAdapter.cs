/*
 * Generic base RecyclerView adapter that owns a RangeObservableCollection of items and reports its
 * size from it. It turns single-item add, remove and change calls into the matching RecyclerView
 * notifications. Subclasses supply view-holder creation and binding, plus AddEventHandlers and
 * RemoveEventHandlers for their own event subscriptions.
 */
using System;
using Android.Support.V7.Widget;
using Lorlatro.Common.Extensions;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using Android.Content;
using Lorlatro.Common.Helpers;
using SurgeonApp.Droid.Interfaces;

namespace SurgeonApp.Droid.Adapters
{
	public abstract class CollectionAdapter<T> : RecyclerView.Adapter, IEventHandler
	{
		public abstract void AddEventHandlers(); 
		public abstract void RemoveEventHandlers();

        protected Action<T, ActionType> itemClicked;
        protected ViewType viewType;

        RangeObservableCollection<T> _items;

        public RangeObservableCollection<T> Items
        {
		    get
		    {
                // Created on first read, so Items is never null even when no list was supplied.
                if (_items == null)
                {
                    _items = new RangeObservableCollection<T>();
                }

                return _items;
		    }

            private set
            {
                _items = value;
            }
        }

        protected CollectionAdapter(ViewType viewType, RangeObservableCollection<T> items, Action<T, ActionType> itemClicked)
        {
			this.viewType = viewType;
            this.itemClicked = itemClicked;

            if (items != null)
            {
                // SetItems is virtual, so a subclass override runs here before that subclass's
                // constructor body.
                SetItems(items);
            }
        }

        public override int ItemCount
        {
            get { return Items.Count; }
        }

        public virtual void RemoveItem(T index)
        {
			// The position is read before removal because IndexOf cannot find the item once it is
			// gone.
			var position = Items.IndexOf(index);
			_items.Remove(index);
            base.NotifyItemRemoved(position);
        }

        public virtual void AddItem(T index)
        {
            Items.Add(index);
            // The parameter is the item itself; IndexOf finds its first occurrence after the
            // append.
            base.NotifyItemInserted(_items.IndexOf(index));
        }

        public virtual void ItemChanged(T index)
        {
            base.NotifyItemChanged(Items.IndexOf(index));
        }

        public virtual void SetItems(RangeObservableCollection<T> items)
        {
            if (items == null)
            {
                return;
            }

            // Copies into a fresh collection, so later changes to the caller's collection do not
            // reach the adapter. A null argument keeps the current items.
            _items = new RangeObservableCollection<T>();
            _items.AddRange(items);
            
            NotifyDataSetChanged();
        }
    }
}
