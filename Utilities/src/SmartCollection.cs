using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Utilities
{
    /// <summary>
    /// An observable collection that can take many items with a single change notification.
    /// </summary>
    public class SmartCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Adds the items and then raises one Reset, instead of one Add per item.
        /// </summary>
        public void AddRange(IEnumerable<T> range)
        {
            CheckReentrancy();
            foreach (var item in range)
            {
                Items.Add(item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
