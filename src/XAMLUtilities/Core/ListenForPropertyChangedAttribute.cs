using System;
using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Listens for property changes on the value of the property and calls {PropertyName}_Changed on the owner, or
	/// {PropertyName}_{ChangedPropertyName}Changed when listening to a single property
	/// </summary>
	public class ListenForPropertyChangedAttribute : AttachToPropertyAttribute
	{
		private Action<object> changedMethod;

		/// <summary>
		/// If true, listens weakly to the value
		/// </summary>
		public bool Weak { get; set; }

		/// <summary>
		/// The name of the property to listen for, empty for all properties
		/// </summary>
		public string PropertyName { get; set; }

		/// <summary>
		/// The name of the method to call, defaults to {PropertyName}_Changed or {PropertyName}_{ChangedPropertyName}Changed
		/// </summary>
		public string MethodName { get; set; }

		public ListenForPropertyChangedAttribute()
			: this(string.Empty)
		{

		}

		public ListenForPropertyChangedAttribute(string propertyName)
		{
			Weak = false;
			PropertyName = propertyName;
		}

		private EventKey GetListeningKey(object owner)
		{
			return new EventKey(Weak, owner, this);
		}

		protected override void Attach(object owner, IDataSource dataSource, object newValue)
		{
			var propertyChanged = newValue as INotifyPropertyChanged;

			if (propertyChanged != null)
			{
				if (MethodName == null)
				{
					MethodName = string.IsNullOrEmpty(PropertyName) ? DeclaringPropertyName + "_Changed" : string.Format("{0}_{1}Changed", DeclaringPropertyName, PropertyName);
				}

				WeakEventHelpers.AddPropertyChangedListener(propertyChanged, GetListeningKey(owner), PropertyName, PropertyChangedListener);
			}
		}

		private static void PropertyChangedListener(object sender, EventKey key, PropertyChangedEventArgs e)
		{
			var self = key.GetValue<ListenForPropertyChangedAttribute>(1);
			var method = MethodCacheAttributeHelpers.GetMethod<Action<object>>(self.DeclaringType, null, self.MethodName, ref self.changedMethod);
			method(key.GetValue<object>(0));
		}

		protected override void Detach(object owner, IDataSource dataSource, object oldValue)
		{
			var propertyChanged = oldValue as INotifyPropertyChanged;

			if (propertyChanged != null)
			{
				WeakEventHelpers.RemovePropertyChangedListener(propertyChanged, GetListeningKey(owner), PropertyName);
			}
		}
	}
}
