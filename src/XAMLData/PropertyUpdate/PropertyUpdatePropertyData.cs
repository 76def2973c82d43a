/*
 * Holds the reflection data for one property and runs its value changes through a chain of
 * PropertyStorageAttribute stores. Chains are kept per owner type. Each chain holds the stores
 * registered with AddPropertyStores for that type and each base type, then those from the
 * property's attributes and its value type, all sorted by Priority. Update and invalidate run the
 * chain for the data source owner's runtime type and end by raising PropertyChanged. Reads pass
 * through the get-capable stores and write changed results back through the update path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AlviVik.XAMLUtilities
{
  public class PropertyUpdatePropertyData
  {
    public PropertyUpdatePropertyData(PropertyUpdateTypeData typeData, PropertyInfo property)
    {
      TypeData = typeData;
      Property = property;
      PropertyName = Property.Name;



      // Only the first matching attribute is kept; the property is null when none is present.
      OwnedAttribute = Property.GetCustomAttributes(typeof(OwnedObjectAttribute), true).FirstOrDefault() as OwnedObjectAttribute;
      SerializeAttribute = Property.GetCustomAttributes(typeof(SerializeAttribute), true).FirstOrDefault() as SerializeAttribute;

      // The ShouldSerialize lookup happens only when the Serialize attribute asks for it; the
      // type's GetMethod helper fills shouldSerializeMethod by reference.
      if (SerializeAttribute != null && SerializeAttribute.CallShouldSerialize)
      {
        typeData.Type.GetMethod<Func<object, bool>>(null, "ShouldSerialize" + PropertyName, ref shouldSerializeMethod);
      }
    }

    private Func<object, bool> shouldSerializeMethod;

    /// <summary>
    /// Holds one entry per owner type, created on first request; entries are never removed.
    /// </summary>
    private Dictionary<Type, ClassSpecificPropertyUpdatePropertyData> classDataCache = new Dictionary<Type,ClassSpecificPropertyUpdatePropertyData>();

    class ClassSpecificPropertyUpdatePropertyData
    {
      public ClassSpecificPropertyUpdatePropertyData(PropertyUpdatePropertyData parent, Type type)
      {
        this.Type = type;
        this.Parent = parent;
      }
      public Type Type
      {
        get;
        set;
      }
      public PropertyUpdatePropertyData Parent
      {
        get;
        set;
      }
      /// <summary>
      /// Built together with finalGetPropertyStores on the first read of either, then cached.
      /// Stores added later through AddPropertyStores are not picked up for this owner type.
      /// </summary>
      PropertyStorageAttribute[] finalPropertyStores;
      public PropertyStorageAttribute[] FinalPropertyStores 
      {
        get
        {
          if (finalPropertyStores == null)
          {
            BuildFinalPropertyStores();
          }
          return finalPropertyStores;
        }
      }

      private PropertyStorageAttribute[] finalGetPropertyStores;
      public PropertyStorageAttribute[] FinalGetPropertyStores
      {
        get
        {
          if (finalGetPropertyStores == null)
          {
            BuildFinalPropertyStores();
          }
          return finalGetPropertyStores;
        }
      }

      public List<PropertyStorageAttribute> DynamicPropertyStores
      {
        get;
        private set;
      }

      internal void AppendDynamicPropertyStores(IEnumerable<PropertyStorageAttribute> attributes)
      {
        if (DynamicPropertyStores == null)
        {
          DynamicPropertyStores = new List<PropertyStorageAttribute>();
        }
        DynamicPropertyStores.AddRange(attributes);
      }

      private void BuildFinalPropertyStores()
      {
        IEnumerable<PropertyStorageAttribute> stores = Enumerable.Empty<PropertyStorageAttribute>();

        // Walks from the owner type up to object, derived types first. GetClassSpecificData
        // creates an empty entry for any type not seen before.
        for (Type type = Type; type != null; type = type.BaseType)
        {
          var data = Parent.GetClassSpecificData(type);
          if (data != null && data.DynamicPropertyStores != null)
          {
            stores = stores.Concat(data.DynamicPropertyStores);
          }
        }
        stores = stores.Concat(BuildDefaultPropertyStores(Parent.Property));

        foreach (var store in stores)
        {
          store.Initialize(Type, Parent);
        }

        // OrderBy is stable, so equal priorities keep the collection order. For example, a derived
        // store and a base store at priority 5 plus an attribute store at priority 1 come out as
        // attribute, derived, base.
        this.finalPropertyStores = stores.OrderBy(a => a.Priority).ToArray();
        this.finalGetPropertyStores = finalPropertyStores.Where(p => p.ImplementsGet).ToArray();
      }

      private static IEnumerable<PropertyStorageAttribute> BuildDefaultPropertyStores(PropertyInfo pi)
      {
        IEnumerable<PropertyStorageAttribute> attributes = Enumerable.Empty<PropertyStorageAttribute>();
        if (pi != null)
        {
          attributes = attributes.Concat(pi.GetAttributes());
          // Pointer property types skip the type-level stores.
          if (!pi.PropertyType.IsPointer)
          {
            attributes = attributes.Concat(pi.PropertyType.GetTypeStores());
          }
        }
        return attributes;
      }

    }

    public string PropertyName
    {
      get;
      set;
    }

    public PropertyUpdateTypeData TypeData
    {
      get;
      set;
    }

    public PropertyInfo Property
    {
      get;
      set;
    }

    public SerializeAttribute SerializeAttribute
    {
      get;
      private set;
    }

    public OwnedObjectAttribute OwnedAttribute
    {
      get;
      set;
    }

    public Func<object, bool> ShouldSerializeMethod
    {
      get
      {
        return shouldSerializeMethod;
      }
    }


    public void AddPropertyStores(Type ownerType, params PropertyStorageAttribute[] attributes)
    {
      var data = GetClassSpecificData(ownerType);
      data.AppendDynamicPropertyStores(attributes);

    }

    private ClassSpecificPropertyUpdatePropertyData GetClassSpecificData(Type ownerType)
    {
      ClassSpecificPropertyUpdatePropertyData data;
      if (!classDataCache.TryGetValue(ownerType, out data))
      {
        classDataCache.Add(ownerType, data = new ClassSpecificPropertyUpdatePropertyData(this, ownerType));
      }
      return data;
    }


    public bool UpdatePropertyValue<TValueType>(IHasDataSource dataSource, ref TValueType currentValue, TValueType newValue)
    {
      return UpdatePropertyValue(dataSource.PropertyChangedStore, ref currentValue, newValue);
    }

    public bool UpdatePropertyValue<TValueType>(IDataSource dataSource, ref TValueType currentValue, TValueType newValue)
    {
      var oldValue = currentValue;
      // If the values are equal by Object.Equals, the call ends with no stores run and no
      // notification.
      if (Object.Equals(currentValue, newValue))
      {
        return false;
      }
      // The field is set before the stores run. Each store gets the old value and may change
      // currentValue by reference, so a later store sees the earlier store's result.
      currentValue = newValue;

      var data = GetClassSpecificData(dataSource.DataSourceOwner.GetType());
      
      foreach (var attribute in data.FinalPropertyStores)
      {
        attribute.UpdatePropertyValue(dataSource.DataSourceOwner, dataSource, oldValue, ref currentValue);
      }
      dataSource.OnPropertyChanged(PropertyName);
      return true;
    }

    public void InvalidateProperty(IHasDataSource owner)
    {
      InvalidateProperty(owner.PropertyChangedStore);
    }

    public void InvalidateProperty(IDataSource dataSource)
    {
      var data = GetClassSpecificData(dataSource.DataSourceOwner.GetType());

      foreach (var store in data.FinalPropertyStores)
      {
        // Each store is told to invalidate, and a change is raised even though no value was
        // assigned.
        store.InvalidateProperty(dataSource.DataSourceOwner, dataSource, null);
      }
      dataSource.OnPropertyChanged(PropertyName);
    }


    public TValueType GetPropertyValue<TValueType>(IHasDataSource owner, ref TValueType value)
    {
      return GetPropertyValue(owner.PropertyChangedStore, ref value);
    }

    public TValueType GetPropertyValue<TValueType>(IDataSource dataSource, ref TValueType value)
    {
      var data = GetClassSpecificData(dataSource.DataSourceOwner.GetType());
      var getPropertyStores = data.FinalGetPropertyStores;

      // Each get-capable store receives the value left by the previous one. When a store returns
      // true, its result is written back through UpdatePropertyValue, which runs all stores again
      // and raises PropertyChanged if the value differs.
      var newValue = value;
      for (int i = 0; i < getPropertyStores.Length; i++)
      {
        if (getPropertyStores[i].GetPropertyValue(dataSource.DataSourceOwner, dataSource, ref newValue))
        {
          UpdatePropertyValue(dataSource, ref value, newValue);
        }
      }
      return newValue;
    }
  }
}
