namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Designates a property as being part of the body properties of a class, which means it is only refreshed when the Body element is loaded,
	/// on classes that inherit from <see cref="NotifyPropertyChangedBase"/>
	/// </summary>
	public class BodyPropertyAttribute: PropertyStorageAttribute
	{
		public BodyPropertyAttribute()
		{

		}

		public override bool ImplementsGet
		{
			get { return true; }
		}

		/// <summary>
		/// A method that returns true if this property has header information in it and should always be queried
		/// </summary>
		public bool ContainsHeaderInfo { get; set; }

		public override bool GetPropertyValue<T>(object owner, IDataSource dataSource, ref T value)
		{
			// A load is triggered only for IIndexable owners whose body is not loaded. Properties
			// marked ContainsHeaderInfo are always read as stored.
			var indexable = owner as IIndexable;

			if(!ContainsHeaderInfo && indexable != null && !indexable.IsBodyLoaded)
			{
				var ownedObj = owner as IOwnedObject;
				var root = OwnershipHelpers.GetOwner<ModelRoot>( ownedObj );

				if (root != null)
					OwnershipHelpers.GetOwner<ModelRoot>( ownedObj ).LoadBody( owner );

				// Once the body has loaded, the value is reread through the property itself. If no
				// load happened, the stored value is kept. Returns false either way.
				if(indexable.IsBodyLoaded)
				{
					value = (T)DeclaringProperty.GetValue(owner, null);
				}
			}

			return false;
		}
	}
}
