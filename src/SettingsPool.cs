/*
 * Caches one settings object per settings type, read once by reflection from the type's static
 * Default property, whether public or not. A null type means the library's own Settings class.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;

namespace AlviVik.XAMLUtilities
{
  public static class SettingsPool
  {
    static Dictionary<Type, ApplicationSettingsBase> settings = new Dictionary<Type, ApplicationSettingsBase>();

    public static ApplicationSettingsBase GetSettings(Type settingsType)
    {
      if (settingsType == null)
      {
        settingsType = typeof(AlviVik.XAMLUtilities.Properties.Settings);
      }
      ApplicationSettingsBase value;
      if (!settings.TryGetValue(settingsType, out value))
      {
        // The type must declare a static Default property; otherwise GetProperty returns null and
        // the call throws. A value that isn't an ApplicationSettingsBase is cached as null.
        PropertyInfo defaultInstanceProperty
          = settingsType.GetProperty("Default", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        value = defaultInstanceProperty.GetValue(null, null) as ApplicationSettingsBase;
        settings[settingsType] = value;
      }
      return value;
    }
  }
}
