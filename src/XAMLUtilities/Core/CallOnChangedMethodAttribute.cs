using System;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Calls the OnChanged method on the object when the value changes, if it exists and the other storages don't store the value
	/// </summary>
	public class CallOnChangedMethodAttribute: CallMethodStorageAttribute
	{
		public CallOnChangedMethodAttribute()
		{
			Priority = PropertyStoragePriority.Low;
		}

        public override void UpdatePropertyValue<T>(object owner, IDataSource dataSource, T oldValue, ref T newValue)
        {
		    // On{Property}Changed must exist on the declaring type, because the delegate is
		    // invoked without a null check. With PassOldValue, it receives the value from before
		    // the change.
		    if (PassOldValue)
		    {
			    var method = GetUpdateMethod( owner ) as Action<object, object>;
			    method( owner, oldValue );
		    }
		    else
		    {
			    var method = GetUpdateMethod( owner ) as Action<object>;
			    method( owner );
		    }
        }

		/// <summary>
		/// Does nothing, OnChanged isn't needed here
		/// </summary>
		/// <param name="dataSource"></param>
		public override void InvalidateProperty( object owner, IDataSource dataSource, Func<object> currentValueGetter )
		{
			
		}

		protected override string GetMethodName( object owner )
		{
			return string.Format( "On{0}Changed", DeclaringPropertyName );
		}
	}
}
