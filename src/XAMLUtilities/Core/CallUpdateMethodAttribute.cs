using System;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Calls the update method on the object after the value is refreshed
	/// </summary>
	public class CallUpdateMethodAttribute: CallMethodStorageAttribute
	{
		public CallUpdateMethodAttribute()
		{
			Priority = PropertyStoragePriority.High;
		}

		public override void InvalidateProperty(object owner, IDataSource dataSource, Func<object> currentValueGetter)
		{
			// This runs on invalidation, not on set. With PassOldValue, the current value is read
			// through the property getter. Update{Property} must exist, since the cast result is
			// invoked unchecked.
			if (PassOldValue)
			{
				((Action<object, object>)GetUpdateMethod(owner)).Invoke( owner, DeclaringProperty.GetValue( owner ) );
			}
			else
			{
				((Action<object>)GetUpdateMethod(owner)).Invoke( owner );
			}
		}

		/// <summary>
		/// Does nothing, everything is happening in the invalidate property
		/// </summary>
		public override void UpdatePropertyValue<T>( object owner, IDataSource dataSource, T oldValue, ref T newValue )
		{
			
		}

		/// <summary>
		/// Returns the method name with the property name appended to "Update"
		/// </summary>
		/// <returns></returns>
		protected override string GetMethodName( object owner )
		{
			return String.Format( "Update{0}", DeclaringPropertyName );
		}
	}
}
