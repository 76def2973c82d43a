using System;
using System.Reflection;

namespace AlviVik.XAMLUtilities
{
    /// <summary>
	/// A translator that will pass the value through a method before setting it.  Method is named "Filter{PropertyName}(value)"
	/// </summary>
	public class FilteredValueAttribute : TranslatorBaseAttribute
	{
		private Func<object, object, object> filterMethod;

		public FilteredValueAttribute()
		{
			Priority = PropertyStoragePriority.High;
		}

		/// <summary>
		/// Filters the value by passing it through an object named Filter{PropertyName}
		/// </summary>
		public override void UpdatePropertyValue<T>(object owner, IDataSource dataSource, T oldValue, ref T newValue)
		{
			// Runs on every set. Filter{Property} gets the owner and the incoming value, and its
			// result replaces the value. The method must exist, since it is invoked unchecked.
			newValue = (T)MethodCacheAttributeHelpers.GetMethod<Func<object, object, object>>(DeclaringType, typeof(T), "Filter" + DeclaringPropertyName, ref filterMethod)(owner, newValue);
		}
	}
}
