namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// A property storage that is used to attach to and detach from notifications from a property, should be inherited from to declare what behavior it provides
	/// </summary>
	public abstract class AttachToPropertyAttribute: PropertyStorageAttribute
	{
		/// <summary>
		/// The method that attaches to the given property, used by <see cref="UpdatePropertyValue"/>
		/// </summary>
		/// <param name="owner">The owner</param>
		/// <param name="dataSource">The datasource</param>
		/// <param name="newValue">The value to attach to</param>
		protected abstract void Attach(object owner, IDataSource dataSource, object newValue);

		/// <summary>
		/// The method that detaches from the given property, used by <see cref="UpdatePropertyValue"/>
		/// </summary>
		/// <param name="owner">The owner</param>
		/// <param name="dataSource">The datasource</param>
		/// <param name="oldValue">The value to attach to</param>
		protected abstract void Detach(object owner, IDataSource dataSource, object oldValue);

		/// <summary>
		/// Detaches from the old value and attaches to the new value
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="owner">The owner to update</param>
		/// <param name="dataSource">The source of the data that triggered this action</param>
		/// <param name="oldValue">The old value in the property</param>
		/// <param name="newValue">The value to define</param>
		public override void UpdatePropertyValue<T>(object owner, IDataSource dataSource, T oldValue, ref T newValue)
		{
			// Detach runs before attach, so a replaced value is released before the new one is
			// hooked. A null on either side is skipped: a set from null only attaches, and a set
			// to null only detaches.
			if (oldValue != null)
			{
				Detach(owner, dataSource, oldValue);
			}

			if (newValue != null)
			{
				Attach(owner, dataSource, newValue);
			}
		}
	}
}
