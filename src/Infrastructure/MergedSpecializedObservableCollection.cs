/*
 * Shows a private list plus the live contents of other observable collections as one collection
 * that can be bound as a single source. Merged collections are held by reference and subscribed
 * to, and Count, Contains, CopyTo and enumeration read through them on each call. Add, Remove and
 * Clear change only the private list, while merged collections come and go only through
 * AddMergedCollection and RemoveMergedCollection. Every change ends in OnCollectionChanged, whose
 * Reset carries no items or index, so listeners must read the whole collection again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Wcct.Infrastructure
{
    /// <summary>
    /// Its own items followed by those of the merged collections, as one collection. Any change,
    /// its own or a merged collection's, raises one Reset CollectionChanged from it.
    /// </summary>
    public class MergedSpecializedObservableCollection<T> : ISpecializedObservableCollection<T>
    {
        private readonly List<T> _items = new List<T>();
        /// <summary>
        /// Kept in the order added, which is the order enumeration follows; the same collection
        /// added twice appears twice and is subscribed twice.
        /// </summary>
        private readonly List<ISpecializedObservableCollection<T>> _mergedCollections = new List<ISpecializedObservableCollection<T>>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            // For example, 2 own items and merged collections of 3 and 0 items give 5.
            get { return _items.Count + _mergedCollections.Sum(c => c.Count); }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void AddMergedCollection(ISpecializedObservableCollection<T> collection)
        {
            _mergedCollections.Add(collection);
            collection.CollectionChanged += OnMergedCollectionChanged;
            OnCollectionChanged();
        }

        public bool RemoveMergedCollection(ISpecializedObservableCollection<T> collection)
        {
            if (!_mergedCollections.Remove(collection))
            {
                return false;
            }
            // Unsubscribes only after a successful removal, so a collection that was never merged
            // is left untouched.
            collection.CollectionChanged -= OnMergedCollectionChanged;
            OnCollectionChanged();
            return true;
        }

        public void Add(T item)
        {
            _items.Add(item);
            OnCollectionChanged();
        }

        public bool Remove(T item)
        {
            if (!_items.Remove(item))
            {
                return false;
            }
            OnCollectionChanged();
            return true;
        }

        /// <summary>
        /// Clears its own items; the merged collections keep theirs.
        /// </summary>
        public void Clear()
        {
            _items.Clear();
            OnCollectionChanged();
        }

        public bool Contains(T item)
        {
            return AllItems.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // The array needs room for Count items from arrayIndex, or List.CopyTo throws.
            AllItems.ToList().CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return AllItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private IEnumerable<T> AllItems
        {
            // Lazy, so each call sees the current contents of every merged collection.
            get { return _items.Concat(_mergedCollections.SelectMany(c => c)); }
        }

        private void OnMergedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnCollectionChanged();
        }

        private void OnCollectionChanged()
        {
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
