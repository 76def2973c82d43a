namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Sets the owner of the value of the property to the object that declares the property
	/// </summary>
	public class OwnedObjectAttribute : AttachToPropertyAttribute
	{
		public OwnedObjectAttribute()
		{
			Priority = PropertyStoragePriority.High;
		}

		/// <summary>
		/// If true, the owner is only set when the value has no owner yet
		/// </summary>
		public bool Weak { get; set; }

		protected override void Attach(object owner, IDataSource dataSource, object newValue)
		{
			GeneralHelpers.ActOnNotNull<IOwnedObject>(newValue, obj =>
			{
				if (Weak)
				{
					// An existing owner is kept, but it is still assigned back through the Owner
					// setter.
					obj.Owner = obj.Owner == null ? owner : obj.Owner;
					return;
				}

				obj.Owner = owner;
			});
		}

		protected override void Detach(object owner, IDataSource dataSource, object oldValue)
		{
			var ownedObject = oldValue as IOwnedObject;

			// Reference comparison, so a value already claimed by another owner keeps that owner.
			if (ownedObject != null && ownedObject.Owner == owner)
			{
				ownedObject.Owner = null;
			}
		}
	}
}
