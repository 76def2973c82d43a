using System;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Brings together common code for invoking an update/on changed method
	/// </summary>
	public abstract class CallMethodStorageAttribute : PropertyStorageAttribute
	{
		private Delegate updateMethod;

		/// <summary>
		/// Returns the name of the method, if not already set then this is called and the result is sent to the 
		/// MethodName property value
		/// </summary>
		/// <returns>The name of the method to call</returns>
		protected abstract string GetMethodName(object owner);

		/// <summary>
		/// If non null, the method to call instead of using the value specified in GetMethodName.  Note, this is cached after the first call,
		/// if this needs to change after the first call be updating this property
		/// </summary>
		public string MethodName { get; set; }

		/// <summary>
		/// If true, the method is called with the old value, otherwise no parameters are sent to the method
		/// </summary>
		public bool PassOldValue { get; set; }

		/// <summary>
		/// Retrieves the update method, either from cached from the last call, from the MethodName function or from GetMethodName
		/// </summary>
		/// <returns>The method that this method should call</returns>
		protected virtual Delegate GetUpdateMethod(object owner)
		{
			// The cached delegate is cast to the shape PassOldValue needs. If it was cached in the
			// other shape, the cast yields null.
			if (PassOldValue)
			{
				var methodWithOldValue = updateMethod as Action<object, object>;
				// MethodName is filled from GetMethodName on first use and then kept for every
				// owner. The method takes the property type as its parameter.
				methodWithOldValue = MethodCacheAttributeHelpers.GetMethod<Action<object, object>>(DeclaringType, DeclaringProperty.PropertyType, MethodName ?? (MethodName = GetMethodName(owner)), ref methodWithOldValue);
				updateMethod = methodWithOldValue;
			}
			else
			{
				var methodWithoutValue = updateMethod as Action<object>;
				// A null parameter type matches a method that receives only the owner.
				methodWithoutValue = MethodCacheAttributeHelpers.GetMethod<Action<object>>(DeclaringType, null, MethodName ?? (MethodName = GetMethodName(owner)), ref methodWithoutValue);
				updateMethod = methodWithoutValue;
			}

			return updateMethod;
		}
	}
}
