/*
 * Keeps an ordered item list for a RecyclerView and raises the matching Notify call for each add,
 * insert, remove, change and reset, so subclasses only create and bind views. The list is created
 * empty on first read and is replaced by SetItems. It may end in a MoreItem placeholder row:
 * SetItems appends it when more results can be loaded, and AddItems later either removes it or
 * inserts new items in front of it. Subclasses supply the view holders and the event handler
 * hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.ViewHolders;

namespace SurgeonApp.Droid.Adapters
{
    public abstract class BaseListAdapter<T> : RecyclerView.Adapter, Interfaces.IEventHandler where T : IItem
    {
        protected bool _displayingViewMoreItems;
        protected Action viewMoreClicked;
        protected Action<T, ActionType> itemClicked;
        protected ViewType viewType;
        private IList<T> _items;
        public T MoreItem;
        protected IList<T> Items
        {
            get
            {
                // Created on first read, so ItemCount and the add methods work before SetItems has
                // been called.
                if (_items == null)
                {
                    _items = new List<T>();
                }
                return _items;

            }
        }

        public abstract void AddEventHandlers();


        public abstract void RemoveEventHandlers();

        /// <summary>
        /// Only records the flag. No row is added or removed and no notification is raised.
        /// </summary>
        public void SetHasMoreItems(bool hasMoreItems)
        {
            this._displayingViewMoreItems = hasMoreItems;
        }

        protected BaseListAdapter(ViewType viewType, Action<T, ActionType> itemClicked)
        {
            this.viewType = viewType;
            this.itemClicked = itemClicked;
        }


        public override int ItemCount => Items.Count;


        public virtual void RemoveItem(T item)
        {
            // The index is read before removal because afterwards IndexOf would give -1. An item
            // that is not in the list is left alone and nothing is notified.
            var i = Items.IndexOf(item);
            Items.Remove(item);
            if (i >= 0)
                NotifyItemRemoved(i);

        }

        public virtual void AddItem(T item)
        {
            Items.Add(item);   
            // IndexOf finds the first equal item, so adding an item already in the list notifies
            // the earlier position.
            var i = Items.IndexOf(item);
            NotifyItemInserted(i);
            
        }

        public virtual void AddItem(T item, int i)
        {
            Items.Insert(i, item);
            NotifyItemInserted(i);
        }

        public virtual void AddItems(IList<T> items, int startingPosition)
        {
            // Items go in one after another. Three items from position 3 land at 3, 4 and 5, each
            // with its own insertion notice.
            foreach (var item in items)
            {
                AddItem(item, startingPosition++);
            }
        }

        public virtual void AddItems(IList<T> items)
        {
            foreach (var item in items)
            {
                AddItem(item);
            }
        }

        public virtual void AddItems(IList<T> items, bool canLoadMore)
        {
            // Checks the field rather than Items, so this overload needs a list already set by
            // SetItems.
            if (_items == null)
                throw new NotSupportedException("Call Set Items");

            // With no further pages, the placeholder row is removed and the new items are appended
            // at the end.
            if (canLoadMore == false)
            {
                _displayingViewMoreItems = false;
                RemoveItem(MoreItem);
                AddItems(items);
            }
            else
            {
                // Inserts before the last row, which is the placeholder. For [a, b, More], Count
                // is 3, so new items go in from position 2, giving [a, b, c, d, More].
                AddItems(items, _items.Count()-1);
            }
        }

        public virtual void ItemChanged(T item)
        {
            if (item != null && Items.IndexOf(item) >= 0)
                NotifyItemChanged(Items.IndexOf(item));
        }

        public virtual void SetItems(IList<T> items, bool canLoadMore = false)
        {
            if (items == null)
                throw new NotSupportedException("Call Clear instead");

            if (_items != null)
            {
                _items.Clear();
                NotifyDataSetChanged();
            }

            // The placeholder is appended to the caller's list. That list then becomes the backing
            // store without a copy, so later adds and removes change it too.
            if (canLoadMore)
            {
                _displayingViewMoreItems = true;
                items.Add(MoreItem);
            }
            _items = items;

            NotifyDataSetChanged();
        }

        public virtual int ItemPosition(T item)
        {
            return Items.IndexOf(item);
        }


        public virtual void ClearItems()
        {
            // Nothing is cleared or notified if the list was never created.
            if (_items != null)
            {
                Items.Clear();
                NotifyDataSetChanged();
            }
        }
    }
}
