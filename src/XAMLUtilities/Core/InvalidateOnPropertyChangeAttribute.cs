using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Listens for property changes on the value of the property and invalidates the property when they occur
	/// </summary>
	public class InvalidateOnPropertyChangeAttribute : AttachToPropertyAttribute
	{
		/// <summary>
		/// If true, listens weakly to the value, unless the property is strongly owned
		/// </summary>
		public bool Weak { get; set; }

		/// <summary>
		/// The name of the property to listen for, empty for all properties
		/// </summary>
		public string PropertyName { get; set; }

		public InvalidateOnPropertyChangeAttribute()
		{
			Weak = false;
			PropertyName = string.Empty;
		}

		protected override void Attach(object owner, IDataSource dataSource, object newValue)
		{
			var propertyChanged = newValue as INotifyPropertyChanged;

			// A value that is not INotifyPropertyChanged is passed on as null. An empty
			// PropertyName means any property change invalidates.
			WeakEventHelpers.AddPropertyChangedListener(propertyChanged, GetListenerKey(owner), PropertyName, AttachedPropertyChangedListener);
		}

		private void AttachedPropertyChangedListener(object sender, EventKey key, PropertyChangedEventArgs e)
		{
			// Sender and arguments are ignored. Only the owner held at key index 0 is used to find
			// the data source.
			PropertyData.InvalidateProperty(GetDataSourceFromKey(key));
		}

		private EventKey GetListenerKey(object owner)
		{
			var weak = Weak;

			// A property that also has a non-weak owned attribute always listens strongly,
			// whatever Weak says.
			if (PropertyData.OwnedAttribute != null && !PropertyData.OwnedAttribute.Weak)
			{
				weak = false;
			}

			// Attach and Detach both build the key from these values, so the removal can match.
			return new EventKey(weak, owner, this, PropertyName);
		}

		private static IDataSource GetDataSourceFromKey(EventKey key)
		{
			return PropertyUpdateData.GetDataSource(key.GetValue<object>(0));
		}

		protected override void Detach(object owner, IDataSource dataSource, object oldValue)
		{
			var propertyChanged = oldValue as INotifyPropertyChanged;

			WeakEventHelpers.RemovePropertyChangedListener(propertyChanged, GetListenerKey(owner), PropertyName);
		}
	}
}
