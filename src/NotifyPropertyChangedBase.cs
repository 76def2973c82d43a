using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// The base of objects whose properties are kept through <see cref="PropertyUpdatePropertyData"/>: raises <see cref="PropertyChanged"/>
	/// and hands the property system its data source
	/// </summary>
	public class NotifyPropertyChangedBase : IHasDataSource
	{
		public NotifyPropertyChangedBase()
		{
			PropertyChangedStore = new DataSource(this);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The data source through which the property system updates this object
		/// </summary>
		public IDataSource PropertyChangedStore { get; private set; }

		/// <summary>
		/// Raises <see cref="PropertyChanged"/> for the given property
		/// </summary>
		public virtual void OnPropertyChanged(string propertyName)
		{
			// The handler is copied first so that one removed between the null check and the call
			// is not invoked as null.
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Updates the property named by the caller through its property storages
		/// </summary>
		protected bool UpdatePropertyValue<T>(ref T field, T value, [CallerMemberName] string name = null)
		{
			// The property data is looked up by the runtime type and the calling member's name.
			// Callers outside a property setter must pass the name.
			return PropertyUpdateData.GetPropertyUpdateData(GetType(), name).UpdatePropertyValue(this, ref field, value);
		}

		private class DataSource : IDataSource
		{
			private readonly NotifyPropertyChangedBase owner;

			public DataSource(NotifyPropertyChangedBase owner)
			{
				this.owner = owner;
			}

			public object DataSourceOwner
			{
				get { return owner; }
			}

			/// <summary>
			/// Handlers added through the data source go straight onto the owner's event, so there
			/// is one handler list.
			/// </summary>
			public event PropertyChangedEventHandler PropertyChanged
			{
				add { owner.PropertyChanged += value; }
				remove { owner.PropertyChanged -= value; }
			}

			public void OnPropertyChanged(string propertyName)
			{
				owner.OnPropertyChanged(propertyName);
			}

			public bool UpdatePropertyValue<TOwnerType, TValueType>(string propertyName, ref TValueType currentValue, TValueType newValue)
			{
				// Unlike the owner's method, this looks up by TOwnerType and passes the data
				// source rather than the owner.
				return PropertyUpdateData.GetPropertyUpdateData(typeof(TOwnerType), propertyName).UpdatePropertyValue(this, ref currentValue, newValue);
			}
		}
	}
}
