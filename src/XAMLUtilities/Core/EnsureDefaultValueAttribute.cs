using System;
using System.Reflection;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Allows providing a default value for a property that is null when the property is retrieved
	/// </summary>
	public class EnsureDefaultValueAttribute: PropertyStorageAttribute
	{
		Func<object, object> defaultValueGetter;

		/// <summary>
		/// The default value to use
		/// </summary>
		public object DefaultValue { get; set; }

        public override bool ImplementsGet
        {
            get { return true; }
        }

		protected override void Initialize()
		{
			base.Initialize();

			// A GetDefault{Property} method on the declaring type, when found, takes precedence
			// over DefaultValue.
			defaultValueGetter = MethodCacheAttributeHelpers.GetMethod<Func<object, object>>(DeclaringType, null, "GetDefault" + DeclaringPropertyName, ref defaultValueGetter);
		}

		/// <summary>
		/// Returns the default value if the the value in the property storage is null
		/// </summary>
		/// <param name="value">The value that is in the property storage, if null sets to DefaultValue</param>
        public override bool GetPropertyValue<T>(object owner, IDataSource dataSource, ref T value)
        {
            // Compares against default(T), so for value types a stored 0 or false is replaced too.
            // Returns false: the substitute is handed back but not reported as a change.
            if (Equals(value, default(T)))
            {
				if (defaultValueGetter != null)
				{
					value = (T)defaultValueGetter(owner);
				}
				else
				{
					value = (T)DefaultValue;
				}
            }

			return false;
        }
	}
}
