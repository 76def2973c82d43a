/*
 * Change-notifying reference to a data item, held both as an ID string and as the object, along
 * with the target type, the model root type and the choices it may point to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlviVik.XAMLUtilities
{
    public interface IObjectReference : INotifyPropertyChanged
    {
        string ReferencedID { get; set; }

        object ReferencedObject { get; set; }

        Type ReferencedObjectType { get; }

        Type ModelRootType { get; }

        System.Collections.IEnumerable Choices { get; }
    }

    public interface IObjectReference<TObjectType> : IObjectReference
        where TObjectType : IDataItem
    {
        /// <summary>
        /// Hides the untyped ReferencedObject so that callers of the generic form get the typed
        /// IDataItem.
        /// </summary>
        new TObjectType ReferencedObject { get; set; }
    }
}
