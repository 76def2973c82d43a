/*
 * Change-notifying stored model object with a settable official flag.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlviVik.XAMLUtilities
{
    public interface IStoredModelObject : INotifyPropertyChanged
    {
        bool IsOfficial { get; set; }
    }
}
