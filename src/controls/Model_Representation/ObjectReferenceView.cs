/*
 * Edits an ObjectReference by offering a choice field over the shared object list.
 * CreateEditableComponents yields one ChoiceEditField bound to the reference's ReferencedObject.
 * The field takes its items from Choices, which applies the optional Filter event, and uses
 * converters that turn typed text into a new named object and back. DefaultToFirst picks the first
 * listed object when no reference is set, both when the flag changes and in CreateNewModel. The
 * two shorter generic classes only fix type arguments and forward their constructors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlviVik.TDMCore;

namespace AlviVik.XAMLUtilities
{
  public class ObjectReferenceView<TObjectType, TListType, TReferenceType>: EditableViewModel<TReferenceType>
    where TObjectType : class, TListType
    where TListType : class, INamedObject, IDataItem
    where TReferenceType: ObjectReference<TObjectType, TListType>, new()
  {
    public static PropertyUpdatePropertyData AllowCustomProperty =
      PropertyUpdateData.GetPropertyUpdateData(typeof(ObjectReferenceView<TObjectType, TListType>), "AllowCustom");
    private bool _AllowCustom;

    public static PropertyUpdatePropertyData DefaultToFirstProperty =
      PropertyUpdateData.GetPropertyUpdateData(typeof(ObjectReferenceView<TObjectType, TListType>), "DefaultToFirst");
    private bool _DefaultToFirst;

    public static PropertyUpdatePropertyData AllowEditObjectProperty =
      PropertyUpdateData.GetPropertyUpdateData(typeof(ObjectReferenceView<TObjectType, TListType, TReferenceType>), "AllowEditObject");
    private bool _AllowEditObject;

    public ObjectReferenceView(String name, TReferenceType reference):
      base(name, reference)
    {
      // Editing is on by default; setting AllowEditObject to false makes CreateEditableComponents
      // yield nothing.
      AllowEditObject = true;
    }
    public ObjectReferenceView(TReferenceType reference):
      base(reference)
    {
      AllowEditObject = true;
    }
    public ObjectReferenceView()
    {
      AllowEditObject = true;
    }

    public bool AllowCustom
    {
      get
      {
        return AllowCustomProperty.GetPropertyValue<bool>(this, ref _AllowCustom);
      }
      set
      {
        AllowCustomProperty.UpdatePropertyValue<bool>(this, ref _AllowCustom, value);
      }
    }

    [CallOnChangedMethod]
    public bool DefaultToFirst
    {
      get
      {
        return DefaultToFirstProperty.GetPropertyValue<bool>(this, ref _DefaultToFirst);
      }
      set
      {
        DefaultToFirstProperty.UpdatePropertyValue<bool>(this, ref _DefaultToFirst, value);
      }
    }

    /// <summary>
    /// Only fills an empty reference with the first TObjectType in the object list, and leaves an
    /// existing choice alone. With the flag off it does nothing.
    /// </summary>
    protected void OnDefaultToFirstChanged()
    {
      if (DefaultToFirst)
      {
        if (Model.ReferencedObject == null)
        {
          // FirstOrDefault gives null on an empty list, so the reference stays empty in that case.
          Model.ReferencedObject = ObjectReference<TObjectType, TListType>.GetObjectList().OfType<TObjectType>().FirstOrDefault();
        }
      }
    }

    public bool AllowEditObject
    {
      get
      {
        return AllowEditObjectProperty.GetPropertyValue<bool>(this, ref _AllowEditObject);
      }
      set
      {
        AllowEditObjectProperty.UpdatePropertyValue<bool>(this, ref _AllowEditObject, value);
      }
    }

    /// <summary>
    /// With no handler attached, every choice passes. With several handlers, only the last one's
    /// result counts, as with any multicast delegate that returns a value.
    /// </summary>
    public event Predicate<TObjectType> Filter;


    protected override IEnumerable<Object> CreateEditableComponents()
    {
      if (AllowEditObject)
      {
        // IsEditable follows AllowCustom, so free text is accepted only when custom entries are
        // allowed; typed text then goes through ConvertStringToObject.
        ChoiceEditField field = new ChoiceEditField(Model, "ReferencedObject");
        field.IsEditable = AllowCustom;
        field.Choices = Choices;
        field.DisplayMemberPath = "Name";

        field.StringToObject = ConvertStringToObject;
        field.ObjectToString = ConvertObjectToString;
        yield return field;
      }
      yield break;
    }
    
    public IEnumerable<TObjectType> Choices
    {
      get
      {
        // Keeps only the TObjectType items of the reference's own Choices. Filter is read again
        // for each item, so handlers added later still apply.
        return Model.Choices.OfType<TObjectType>().Where(o => Filter == null || Filter(o));
      }
    }

    protected override TReferenceType CreateNewModel()
    {
      // Uses the same default rule as OnDefaultToFirstChanged, applied here to a new reference.
      TReferenceType newModel = new TReferenceType();
      if (DefaultToFirst)
      {
        newModel.ReferencedObject = ObjectReference<TObjectType, TListType>.GetObjectList().OfType<TObjectType>().FirstOrDefault();
      }
      return newModel;
    }

    /// <summary>
    /// Typed text becomes a new TObjectType instance named after it; for example, "Blue" gives an
    /// object whose Name is "Blue".
    /// </summary>
    private Object ConvertStringToObject(string s)
    {
      TObjectType returnValue = Activator.CreateInstance<TObjectType>();
      returnValue.Name = s;
      return returnValue;
    }
    /// <summary>
    /// Anything that is not a TObjectType, null included, is shown as null text.
    /// </summary>
    private String ConvertObjectToString(Object o)
    {
      TObjectType modelObject = o as TObjectType;
      if (modelObject != null)
      {
        return modelObject.Name;
      }
      return null;
    }

    private ObservableListView CreateChoiceCollectionView()
    {
      ObservableListView lv = new ObservableListView(ObjectReference<TObjectType, TListType>.GetObjectList());
      lv.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
      if (Filter != null)
      {
        lv.Filter += FilterPredicate;
      }
      return lv;
    }

    private bool FilterPredicate(Object o)
    {
      return Filter(o as TObjectType);
    }

  }

  /// <summary>
  /// Uses ObjectReference&lt;TObjectType, TListType&gt; itself as the reference type.
  /// </summary>
  public class ObjectReferenceView<TObjectType, TListType>: ObjectReferenceView<TObjectType, TListType, ObjectReference<TObjectType, TListType>>
    where TObjectType: class, TListType
    where TListType: class, INamedObject, IDataItem
  {
    public ObjectReferenceView(String name, ObjectReference<TObjectType, TListType> reference): base(name, reference)
    {
    }
    public ObjectReferenceView(ObjectReference<TObjectType, TListType> reference) : base(reference)
    {
    }
    public ObjectReferenceView()
    {
    }
  }

  /// <summary>
  /// Single-argument form in which the object type is also the list type.
  /// </summary>
  public class ObjectReferenceView<TObjectType>: ObjectReferenceView<TObjectType, TObjectType, ObjectReference<TObjectType>>
    where TObjectType : class, INamedObject, IDataItem
  {
    public ObjectReferenceView(String name, ObjectReference<TObjectType> reference): base(name, reference)
    {
    }
    public ObjectReferenceView(ObjectReference<TObjectType> reference)
      : base(reference)
    {
    }
    public ObjectReferenceView()
    {
    }
  }
}
