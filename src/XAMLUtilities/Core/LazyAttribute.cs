using System;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Creates the value of a property when it is first needed, using Create{PropertyName} and {PropertyName}NeedsChange on the
	/// declaring type if they exist
	/// </summary>
	public class LazyAttribute : BaseEnsureValueAttribute
	{
		private Func<object, object> createMethod;
		private Func<object, bool> needsChangeMethod;

		/// <summary>
		/// The name of the method used to create the value
		/// </summary>
		public string CreateMethodName { get; set; }

		/// <summary>
		/// The name of the method used to determine whether the value needs to be created
		/// </summary>
		public string NeedsChangeMethodName { get; set; }

		protected override void PopulateData()
		{
			// Defaults are applied only when no name is set, so explicit names on the attribute
			// win.
			if (CreateMethodName == null)
			{
				CreateMethodName = string.Format("Create{0}", DeclaringPropertyName);
			}

			// Either lookup may find nothing. NeedsChange and CreateValue then fall back to the
			// null check and the parameterless constructor.
			MethodCacheAttributeHelpers.GetMethod<Func<object, object>>(DeclaringType, null, CreateMethodName, ref createMethod);

			if (NeedsChangeMethodName == null)
			{
				NeedsChangeMethodName = string.Format("{0}NeedsChange", DeclaringPropertyName);
			}

			MethodCacheAttributeHelpers.GetMethod<Func<object, bool>>(DeclaringType, null, NeedsChangeMethodName, ref needsChangeMethod);

			// Called last, so Populated becomes true only after the lookups are cached.
			base.PopulateData();
		}

		protected override bool NeedsChange(object owner, IDataSource dataSource, object value)
		{
			// On the very first get, NeedsChange runs before PopulateData. needsChangeMethod is
			// still null then, so the base null check decides.
			if (needsChangeMethod != null)
			{
				return needsChangeMethod(owner);
			}

			return base.NeedsChange(owner, dataSource, value);
		}

		protected override object CreateValue(object owner)
		{
			if (createMethod != null)
			{
				return createMethod(owner);
			}

			return base.CreateValue(owner);
		}
	}
}
