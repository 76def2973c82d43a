using System;
using System.Configuration;
using System.Linq;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Stores the value of the property in the user scoped application settings of the given settings type
	/// </summary>
	public class SettingProperty : TranslatorBaseAttribute
	{
		private ApplicationSettingsBase settings;

		/// <summary>
		/// The type of the settings to store the value in
		/// </summary>
		public Type SettingsType { get; set; }

		/// <summary>
		/// The settings instance, retrieved from the settings pool
		/// </summary>
		public ApplicationSettingsBase Settings
		{
			get
			{
				// Fetched from the pool on first use, so SettingsType must be set before then.
				if (settings == null)
				{
					settings = SettingsPool.GetSettings(SettingsType);
				}

				return settings;
			}
		}

		public override bool ImplementsGet
		{
			get { return true; }
		}

		public override bool GetPropertyValue<T>(object owner, IDataSource dataSource, ref T value)
		{
			var settingName = EnsureSettingsProperty(owner);
			value = (T)Settings[settingName];
			return false;
		}

		private string EnsureSettingsProperty(object owner)
		{
			var settingName = DeclaringPropertyName;

			// ISettingsObject owners get their own setting, named {SettingName}.{Property}. For
			// example, SettingName Main with property Width gives Main.Width.
			if (owner is ISettingsObject)
			{
				settingName = string.Format("{0}.{1}", ((ISettingsObject)owner).SettingName, settingName);
			}

			// A missing setting is registered at run time as user scoped, using the first provider
			// and XML serialization. Value types default to their zero value, and reference types
			// to null.
			if (settingName != null && Settings.Properties[settingName] == null)
			{
				object defaultValue = null;

				if (DeclaringProperty.PropertyType.IsValueType)
				{
					defaultValue = Activator.CreateInstance(DeclaringProperty.PropertyType);
				}

				Settings.Properties.Add(new SettingsProperty(settingName, DeclaringProperty.PropertyType,
					settings.Providers.OfType<SettingsProvider>().First(), false, defaultValue, SettingsSerializeAs.Xml,
					new SettingsAttributeDictionary { { typeof(UserScopedSettingAttribute), new UserScopedSettingAttribute() } },
					false, false));
			}

			return settingName;
		}

		public override void UpdatePropertyValue<T>(object owner, IDataSource dataSource, T oldValue, ref T newValue)
		{
			var settingName = EnsureSettingsProperty(owner);

			if (settingName != null)
			{
				Settings[settingName] = newValue;
				// Every set saves the whole settings object at once.
				Settings.Save();
			}
		}
	}
}
