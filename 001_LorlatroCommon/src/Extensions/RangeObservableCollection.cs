/*
 * Observable collection that adds many items while holding back collection-changed notifications,
 * then raises a single Reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Lorlatro.Common.Extensions
{
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        private bool _suppressNotification;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suppressNotification)
            {
                base.OnCollectionChanged(e);
            }
        }

        public void AddRange(IEnumerable<T> list)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            // While this is set, OnCollectionChanged drops every event; property-change events for
            // Count and the indexer are still raised for each item.
            _suppressNotification = true;

            foreach (var item in list)
            {
                base.Add(item);
            }
            _suppressNotification = false;
            // Raised even when list is empty, so listeners reload the whole collection once.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
