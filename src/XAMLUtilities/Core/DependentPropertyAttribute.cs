using System;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Invalidates another property on the owner whenever this property is invalidated
	/// </summary>
	[AttributeUsage( AttributeTargets.Property, AllowMultiple = true, Inherited = true )]
	public class DependentPropertyAttribute : PropertyStorageAttribute
	{
		private PropertyUpdatePropertyData dependentPropertyData;

		public DependentPropertyAttribute()
		{

		}

		/// <summary>
		/// Creates the attribute for the property with the given name
		/// </summary>
		/// <param name="name">The name of the dependent property</param>
		public DependentPropertyAttribute(string name)
		{
			Name = name;
		}

		/// <summary>
		/// The name of the property to invalidate
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The type that declares the dependent property, if null the type of the owner is used
		/// </summary>
		public Type DependentDeclaringType { get; set; }

		/// <summary>
		/// Invalidates the dependent property
		/// </summary>
		public override void InvalidateProperty(object owner, IDataSource dataSource, Func<object> currentValueGetter)
		{
			// Resolved on the first invalidation and cached per attribute instance. Without
			// DependentDeclaringType, the type of whichever owner arrives first is used for all
			// later owners.
			if (dependentPropertyData == null)
			{
				dependentPropertyData = PropertyUpdateData.GetPropertyUpdateData(DependentDeclaringType ?? owner.GetType(), Name);
			}

			// The same data source is passed on, so chains of dependent properties cascade.
			dependentPropertyData.InvalidateProperty(dataSource);
		}
	}
}
