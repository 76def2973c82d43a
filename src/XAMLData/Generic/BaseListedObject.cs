/*
 * Base for an owned object that also records the list containing it, exposing that list and its
 * default WPF collection view.
 */
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Windows.Data;

namespace AlviVik.XAMLUtilities
{
  public class BaseListedObject<TParentType, TListType> : BaseOwnedObject<TParentType>, IListedObject
    where TParentType : class
    where TListType : class, IList
  {


    private TListType parentList;
    public TListType ParentList
    {
      get
      {
        return parentList;
      }
      set
      {
        // Goes through the property update pipeline, so stores and change notification run only on
        // a real change.
        this.UpdatePropertyValue<BaseListedObject<TParentType, TListType>, TListType>("ParentList", ref parentList, value);
      }
    }

    public ICollectionView ParentView
    {
      get
      {
        return CollectionViewSource.GetDefaultView(ParentList);
      }
    }

    #region IListedObject Members

    IList IListedObject.ParentList
    {
      get
      {
        return ParentList;
      }
      set
      {
        // A list that is not a TListType is stored as null.
        ParentList = value as TListType;
      }
    }

    #endregion
  }
}
