/*
 * Contract for change-notifying objects that expose their property-change store.
 */
using System.Windows;
using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
    public interface IHasDataSource : INotifyPropertyChanged
    {
        IDataSource PropertyChangedStore { get; }
    }
}
