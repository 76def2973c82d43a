/*
 * Holds reflection data for one type: the update data for its properties, its type-level stores
 * and its serializer source attributes, with the property and serializer lists cached after first
 * use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AlviVik.XAMLUtilities
{
  public class PropertyUpdateTypeData
  {
    public PropertyUpdateTypeData(Type type)
    {
      Type = type;
      PropertyData = new Dictionary<string, PropertyUpdatePropertyData>();
    }

    public PropertyStorageAttribute[] TypePropertyStores
    {
      get
      {
        // Recomputed and copied on every read, unlike the cached lists below.
        return PropertyUpdateData.GetAttributes(Type).ToArray();
      }
    }

    PropertyUpdatePropertyData[] allProperties;
    public PropertyUpdatePropertyData[] AllProperties
    {
      get
      {
        if (allProperties == null)
        {
          // Includes public and non-public instance properties but skips indexers. Each property
          // is resolved through its declaring type, so an inherited property shares the base
          // type's data.
          allProperties = Type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(pi => pi.GetIndexParameters().Length == 0).Select(pi => PropertyUpdateData.GetPropertyUpdateData(pi.DeclaringType, pi.Name)).ToArray();
        }
        return allProperties;
      }
    }

    public Dictionary<string, PropertyUpdatePropertyData> PropertyData
    {
      get;
      private set;
    }

    IDataSerializerSource[] dataSerializerSources;
    public IDataSerializerSource[] DataSerializerSources
    {


      get
      {
        // Attributes are searched with inherit set to true and cached after the first read.
        if(dataSerializerSources == null)
        {
          dataSerializerSources = (IDataSerializerSource[])Type.GetCustomAttributes(typeof(IDataSerializerSource), true);
        }
        return dataSerializerSources;
          
      }
    }


    public Type Type
    {
      get;
      set;
    }
  }
}
