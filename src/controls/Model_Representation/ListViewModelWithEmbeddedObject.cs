/*
 * List view model that also carries one extra object and a Dock value for that object's position.
 * Both are change-notifying properties backed by registered update data, in the same way as the
 * other view models here.
 */
using System.Collections;
using System.Windows.Controls;
using AlviVik.TDMCore;

namespace AlviVik.XAMLUtilities
{
  public class ListViewModelWithEmbeddedObject : ListViewModel
  {
    public static PropertyUpdatePropertyData EmbeddedPositionProperty =
      PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModelWithEmbeddedObject), "EmbeddedPosition");
    /// <summary>
    /// Starts as Dock.Left, the zero value of Dock, until a value is set.
    /// </summary>
    private Dock _EmbeddedPosition;

    public static PropertyUpdatePropertyData EmbeddedObjectProperty =
      PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModelWithEmbeddedObject), "EmbeddedObject");
    private object _EmbeddedObject;

    /// <summary>
    /// Both constructors only forward to ListViewModel, so the embedded object starts out null and
    /// the position starts at its default.
    /// </summary>
    public ListViewModelWithEmbeddedObject(string name, IEnumerable list)
      : base(name, list)
    {
    }

    public ListViewModelWithEmbeddedObject(IEnumerable items)
      : base(items)
    {
    }

    public Dock EmbeddedPosition
    {
      get
      {
        return EmbeddedPositionProperty.GetPropertyValue<Dock>(this, ref _EmbeddedPosition);
      }
      set
      {
        EmbeddedPositionProperty.UpdatePropertyValue<Dock>(this, ref _EmbeddedPosition, value);
      }
    }

    public object EmbeddedObject
    {
      get
      {
        return EmbeddedObjectProperty.GetPropertyValue<object>(this, ref _EmbeddedObject);
      }
      set
      {
        EmbeddedObjectProperty.UpdatePropertyValue<object>(this, ref _EmbeddedObject, value);
      }
    }
  }
}
