using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Common.UI.Collections
{
    /// <summary>
    /// An ObservableCollection that also takes ranges of items. A range change raises a single
    /// Reset (WPF's collection views take no multi-item changes) and one Count and indexer
    /// notification, instead of one set per item; a range that changes nothing raises nothing.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>, IRangeCollection
    {
        private bool _suppressNotifications;

        public ObservableCollectionEx()
        {
        }

        public ObservableCollectionEx(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public ObservableCollectionEx(List<T> list)
            : base(list)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            AddRemoveRange(Enumerable.Empty<T>(), items);
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            AddRemoveRange(items, Enumerable.Empty<T>());
        }

        /// <summary>
        /// Removes the one set (the first occurrence of each) and appends the other, as one change.
        /// </summary>
        public void AddRemoveRange(IEnumerable<T> itemsToRemove, IEnumerable<T> itemsToAdd)
        {
            CheckReentrancy();
            // Both sets are read before the collection changes, so either may be a view of it.
            var toRemove = itemsToRemove?.ToList() ?? new List<T>();
            var toAdd = itemsToAdd?.ToList() ?? new List<T>();
            bool changed = false;
            _suppressNotifications = true;
            try
            {
                foreach (var item in toRemove)
                    changed |= Remove(item);
                foreach (var item in toAdd)
                {
                    Add(item);
                    changed = true;
                }
            }
            finally
            {
                _suppressNotifications = false;
            }

            if (!changed)
                return;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        void IRangeCollection.AddRange(IEnumerable items)
        {
            AddRange(items.Cast<T>());
        }

        void IRangeCollection.RemoveRange(IEnumerable items)
        {
            RemoveRange(items.Cast<T>());
        }

        void IRangeCollection.AddRemoveRange(IEnumerable itemsToRemove, IEnumerable itemsToAdd)
        {
            AddRemoveRange(itemsToRemove.Cast<T>(), itemsToAdd.Cast<T>());
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suppressNotifications)
                base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!_suppressNotifications)
                base.OnPropertyChanged(e);
        }
    }
}
