/*
 * Keeps one PropertyUpdateTypeData for each type and, inside it, one PropertyUpdatePropertyData
 * for each property name, created on first lookup and shared after it. A property is filed under
 * the type that declares it, so lookups through a derived type and through its base return the
 * same entry. The other helpers read PropertyStorageAttribute markings and the data source of an
 * owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AlviVik.XAMLUtilities
{
  public static class PropertyUpdateData
  {
    private static Dictionary<Type, PropertyUpdateTypeData> typeData = new Dictionary<Type, PropertyUpdateTypeData>();

    public static PropertyUpdateTypeData GetTypeData(Type type)
    {
      lock (typeData)
      {
        PropertyUpdateTypeData data;
        if (!typeData.TryGetValue(type, out data))
        {
          typeData.Add(type, data = new PropertyUpdateTypeData(type));
        }
        return data;
      }
    }

    public static PropertyUpdatePropertyData GetPropertyUpdateData(PropertyUpdateTypeData typeData, string name)
    {
      return GetPropertyUpdateData(typeData.Type, name);
    }

    public static PropertyUpdatePropertyData GetPropertyUpdateData(Type type, string name)
    {
      if (name == null)
      {
        return null;
      }
      // Walks up from the type; for Author looked up from a class derived from Book, the search
      // stops at Book and returns Book's entry.
      for (Type declaringType = type; declaringType != null; declaringType = declaringType.BaseType)
      {
        var property = declaringType.GetProperty(name, BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (property != null)
        {
          var data = GetTypeData(declaringType);
          // GetTypeData has already released its own lock, so this lock guards only this type's
          // property table.
          lock (data.PropertyData)
          {
            PropertyUpdatePropertyData propertyData;
            if (!data.PropertyData.TryGetValue(name, out propertyData))
            {
              data.PropertyData.Add(name, propertyData = new PropertyUpdatePropertyData(data, property));
            }
            return propertyData;
          }
        }
      }
      return null;
    }

    public static IEnumerable<PropertyStorageAttribute> GetAttributes(this MemberInfo member)
    {
      return Attribute.GetCustomAttributes(member, typeof(PropertyStorageAttribute), true).Cast<PropertyStorageAttribute>();
    }

    public static IEnumerable<PropertyStorageAttribute> GetTypeStores(this Type type)
    {
      return GetAttributes(type);
    }

    public static IDataSource GetDataSource(this object owner)
    {
      var hasDataSource = owner as IHasDataSource;
      return hasDataSource == null ? null : hasDataSource.PropertyChangedStore;
    }
  }
}
