using System;
using System.Reflection;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Base class for attributes that supply the storage for properties, along with values that the attribute can pick up
	/// </summary>
	[AttributeUsage( AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = true, Inherited = true )]
	public abstract class PropertyStorageAttribute : Attribute
	{
		/// <summary>
		/// Medium is the default priority; subclasses raise or lower it in their constructors.
		/// </summary>
		public PropertyStorageAttribute()
		{
			Priority = PropertyStoragePriority.Medium;
		}

		#region public Initialization related

		/// <summary>
		/// The relative priority of this attribute compared to other attributes on the same property
		/// </summary>
		public PropertyStoragePriority Priority { get; set; }

		/// <summary>
		/// The property data that this attribute is attached to.  
		/// </summary>
		public PropertyUpdatePropertyData PropertyData { get; set; }

		/// <summary>
		/// The type that declares the property this storage attribute handles
		/// </summary>
		public Type DeclaringType { get; set; }

		/// <summary>
		/// The name of the property this attribute is attached to
		/// </summary>
		public string DeclaringPropertyName { get; set; }

		/// <summary>
		/// Initializes a base property storage attribute with the given information
		/// </summary>
		/// <param name="declaringType">The type the declares the given property</param>
		/// <param name="parent">The containing property</param>
		public void Initialize(Type declaringType, PropertyUpdatePropertyData parent)
		{
			// Must run before any other member is used, because derived attributes build their
			// method lookups from these values. The virtual Initialize runs last, so all of them
			// are set by then.
			DeclaringType = declaringType;
			PropertyData = parent;
			DeclaringProperty = parent.Property;
			DeclaringPropertyName = parent.PropertyName;
			Initialize();
		}

		/// <summary>
		/// Allows custom initialization for a property storage, called at the end of the main initialize
		/// </summary>
		protected virtual void Initialize()
		{

		}
		#endregion

		/// <summary>
		/// The property that this attribute is attached to
		/// </summary>
		public PropertyInfo DeclaringProperty { get; set; }

		/// <summary>
		/// Updates the given property storage with the given value
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="owner">The owner to update</param>
		/// <param name="dataSource">The source of the data that triggered this action</param>
		/// <param name="oldValue">The old value in the property</param>
		/// <param name="newValue">The value to define</param>
		public virtual void UpdatePropertyValue<T>(object owner, IDataSource dataSource, T oldValue, ref T newValue)
		{
			// By default a set is treated as an invalidation with no value getter. Overrides that
			// do not call base skip this invalidation.
			InvalidateProperty(owner, dataSource, null);
		}

		/// <summary>
		/// Called when the <see cref="PropertyUpdatePropertyData.InvalidateProperty"/> method is called, this should reevaluate the property value and save it
		/// </summary>
		/// <param name="owner">The owner to update</param>
		/// <param name="dataSource">The source of the data that triggered this action</param>
		/// <param name="currentValueGetter">Option, do not use, method that can be used to retrieve the current value of the property</param>
		public virtual void InvalidateProperty(object owner, IDataSource dataSource, Func<object> currentValueGetter)
		{

		}

		/// <summary>
		/// If this attribute is going to retrieve and cache the value of this property, this should return true
		/// </summary>
		public virtual bool ImplementsGet
		{
			get { return false; }
		}

		/// <summary>
		/// Called when the <see cref="PropertyUpdatePropertyData.GetPropertyValue"/> method is called, this should retrieve the property value and save it
		/// </summary>
		/// <param name="owner">The owner to get the data from</param>
		/// <param name="dataSource">The source of the data</param>
		/// <param name="value">The value in the property storage</param>
		/// <returns>true if the value for the storage changed, false otherwise</returns>
		public virtual bool GetPropertyValue<T>(object owner, IDataSource dataSource, ref T value)
		{
			return false;
		}

		/// <summary>
		/// Determines whether two property storages are equal by reference
		/// </summary>
		/// <param name="obj">The object to compare with</param>
		/// <returns>True if they are the same reference, false otherwise</returns>
		public override bool Equals( object obj )
		{
			// Replaces Attribute.Equals, which compares field values. Two attributes with equal
			// settings on different properties must stay distinct when compared or used as keys.
			return ReferenceEquals( this, obj );
		}

		public override int GetHashCode()
		{
			// Identity hash, to match the reference Equals; Attribute.GetHashCode would hash field
			// values.
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode( this );
		}
	}
}
