/*
 * List that raises collection and property change events, with methods to refresh one item or all
 * items and to filter an item.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
    public interface IObservableList : INotifyCollectionChanged, IList, INotifyPropertyChanged
    {
        void RefreshItem(object item);

        void Refresh();

        object FilterItem(object item);
    }
}
