using System;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Works like <see cref="LazyAttribute"/>, but intended to be inherited from for simple things like null checks or type checks
	/// </summary>
	public abstract class BaseEnsureValueAttribute: PropertyStorageAttribute
	{
		public BaseEnsureValueAttribute()
		{
			Priority = PropertyStoragePriority.High;
		}

		/// <summary>
		/// Whether or not PopulateData has been called since the last invalidation.  Does not serialize if this is true
		/// </summary>
		public bool Populated { get; set; }

		/// <summary>
		/// Returns true
		/// </summary>
		public override bool ImplementsGet
		{
			get { return true; }
		}
		
		///<summary>
		/// If <see cref="NeedsChange"/> returns true, returns the result of <see cref="CreateValue"/>.  Calls
		/// <see cref="PopulateData"/> first if, and only if Populated is false
		/// </summary>
		/// <param name="owner">The owner of this stored property</param>
		/// <param name="dataSource">The DataSource who invalidated our property</param> 
		/// <param name="value">The value in the property storage</param>
		public override bool GetPropertyValue<T>(object owner, IDataSource dataSource, ref T value)
		{
			// Returning true reports a change. If PopulateData leaves Populated false, value is
			// not replaced, but true is still returned.
			if(NeedsChange(owner, dataSource, value))
			{
				if (!Populated)
					PopulateData();

				if (Populated)
					value = (T)CreateValue(owner);

				return true;
			}

			return false;
		}

		/// <summary>
		/// The method used to create the value if the property is null.  Defaults to using the parameterless default constructor
		/// </summary>
		/// <param name="owner">The owner of this property</param>
		/// <returns>The new value, defaults to new value for the property type</returns>
		protected virtual object CreateValue(object owner)
		{
			// Needs a public parameterless constructor on a reference type. For a value type, this
			// yields its default.
			return Activator.CreateInstance(DeclaringProperty.PropertyType);
		}

		/// <summary>
		/// The method used to determine if a change in value is needed, by default assumes any null value needs to be changed
		/// </summary>
		/// <param name="owner">The owner of this property</param>
		/// <param name="dataSource">The DataSource who invalidated our property</param> 
		/// <param name="value">The value of the current property</param>
		/// <returns>True if the property needs changing, false otherwise</returns>
		protected virtual bool NeedsChange(object owner, IDataSource dataSource, object value)
		{
			// Non-nullable value types box to a non-null object, so by default they never trigger
			// creation.
			return value == null;
		}

		/// <summary>
		/// This method is called when the Populated flag is false and GetPropertyValue is called, gives the attribute a chance to populate to the CreateNewValue method
		/// </summary>
		protected virtual void PopulateData()
		{
			// Overrides must call this after caching their lookups. Otherwise Populated stays
			// false and no value is ever created.
			Populated = true;
		}

	}
}
