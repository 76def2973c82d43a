using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace AlviVik.XAMLUtilities
{
    public class ObservableList<TElementType> : ObservableCollection<TElementType>, IObservableList
    {
        public ObservableList()
        {
        }

        /// <summary>
        /// Tells the listeners that the item changed, by replacing it with itself
        /// </summary>
        public void RefreshItem(object item)
        {
            var index = ((IList)this).IndexOf(item);
            if (index >= 0)
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, item, index));
        }

        /// <summary>
        /// Tells the listeners that the whole list changed
        /// </summary>
        public void Refresh()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public object FilterItem(object item)
        {
            return item;
        }

        public void AddRange(IEnumerable<TElementType> items)
        {
            foreach (var item in items)
                InsertItem(Count, item);
        }
    }
}
