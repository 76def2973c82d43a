/*
 * Property-change store that updates a field passed by reference to a new value, raises change
 * notifications by property name and exposes the object that owns it.
 */
using System.Xml.XPath;
using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
    public interface IDataSource : INotifyPropertyChanged
    {
        bool UpdatePropertyValue<TOwnerType, TValueType>(string propertyName, ref TValueType currentValue, TValueType newValue);

        object DataSourceOwner { get; }

        void OnPropertyChanged(string propertyName);
    }
}
