/*
 * Extends ObservableCollection so many items can be added or removed with a single set of change
 * notifications instead of one per item. Items are written to the protected Items list directly,
 * which raises no events, and then the Count and indexer property changes and one
 * CollectionChanged event are raised. ReplaceRange clears the list and refills it through AddRange
 * in Reset mode, so listeners see one Reset event for the whole replacement.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Garrefen.Mobile.Helpers
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
        { }

        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        { }

        public void AddRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Add)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));

            // Throws if a CollectionChanged handler is changing the collection while a
            // notification is still in progress.
            CheckReentrancy();

            // In Reset mode listeners are told only that the collection changed and must reread
            // it.
            if (notificationMode == NotifyCollectionChangedAction.Reset)
            {
                foreach (var i in collection)
                    Items.Add(i);

                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                return;
            }

            // The count before adding is where the new block starts, e.g. 3 existing items plus 2
            // added are reported as 2 items at index 3.
            int startIndex = Count;
            // Any other enumerable is copied into a list, so it is enumerated once and the event
            // carries a concrete list of the added items.
            var changedItems = collection is List<T>
                ? (List<T>)collection
                : new List<T>(collection);

            foreach (var i in changedItems)
            {
                Items.Add(i);
            }

            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, changedItems, startIndex));
        }

        public void RemoveRange(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));

            CheckReentrancy();

            // Removes the first equal match of each item; items not present are ignored.
            foreach (T i in collection)
                Items.Remove(i);

            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
            // Reset is raised because the removed items may have come from scattered positions.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Replace(T item)
        {
            // Leaves the collection holding only the given item.
            ReplaceRange(new T[] { item });
        }

        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));

            // Clearing Items raises no event; the single Reset from AddRange covers both the clear
            // and the refill.
            Items.Clear();
            AddRange(collection, NotifyCollectionChangedAction.Reset);
        }
    }
}
