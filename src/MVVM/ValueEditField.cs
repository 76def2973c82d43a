/*
 * Ties an edit field to one property of an INotifyPropertyChanged model, found by name through
 * reflection. Attaching a model invalidates Property, and UpdateProperty resolves the
 * PropertyInfo, adds a weak property-changed listener and pulls the current value at once. Model
 * changes reach Value through Model_PropertyChanged and ModelToView. View edits to Value go back
 * through ViewToModel and SetValue, and the updatingValue flag keeps the two directions from
 * feeding each other. The field also builds WPF bindings and customises them, reusing one until
 * its trigger or converter changes.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Data;

namespace AlviVik.XAMLUtilities
{
	public abstract class EditField<TModelType> : ViewModelBase<TModelType>
        where TModelType : class, INotifyPropertyChanged
	{
		public EditField(TModelType model) : base(model) { }
	}

	public abstract class EditField : EditField<INotifyPropertyChanged>
	{
		public EditField(INotifyPropertyChanged model) : base(model) { }
	}

	public abstract class ValueEditField : EditField, ICustomizeBindings
	{
		public ValueEditField(INotifyPropertyChanged model, string propertyName)
			: base(model)
		{
			PropertyName = propertyName;
		}

		#region TargetNullValue
		public object TargetNullValue { get { return TargetNullValueProperty.GetPropertyValue<object>(this, ref _TargetNullValue); } set { TargetNullValueProperty.UpdatePropertyValue<object>(this, ref _TargetNullValue, value); } } public static PropertyUpdatePropertyData TargetNullValueProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ValueEditField), "TargetNullValue");  private object _TargetNullValue;
		#endregion

		#region PropertyName

		[DependentProperty("Property")]
		public string PropertyName 
		{
			get { return propertyName; }
			set { this.UpdatePropertyValue(ref propertyName, value); }
		}

		string propertyName;

		#endregion

		#region Value
		[CallOnChangedMethod]
		public object Value
		{
			get { return val; }
			set { this.UpdatePropertyValue(ref val, value); }
		}

		object val;

		public static PropertyUpdatePropertyData ValueProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ValueEditField), "Value");

		/// <summary>
		/// Skips the push while Model_PropertyChanged is writing Value, so a value just read from
		/// the model is not written straight back.
		/// </summary>
		protected void OnValueChanged()
		{
			if (!updatingValue)
				PushToModel();
		}

		/// <summary>
		/// When no property is resolved, as for an empty PropertyName or a name that the model's
		/// type lacks, the model itself is the value.
		/// </summary>
		protected virtual object GetValue()
		{
			if(Property != null)
				return Property.GetValue(Model, null);

			return Model;
		}

		protected virtual void SetValue(object value)
		{
			Property.SetValue(Model, value, null);
		}

		/// <summary>
		/// Writes back only when BindingMode is TwoWay, OneTime or OneWayToSource and a property
		/// was resolved, so fields set to OneWay or Default never change the model.
		/// </summary>
		protected virtual void PushToModel()
		{
			if (BindingMode != BindingMode.OneWay && BindingMode != BindingMode.Default && Property != null)
				SetValue(ViewToModel(Value));
		}
		#endregion

		/// <summary>
		/// Identity by default. Model_PropertyChanged applies this to values read from the model,
		/// and PushToModel applies ViewToModel before writing.
		/// </summary>
		protected virtual object ModelToView(object value)
		{
			return value;
		}

		protected virtual object ViewToModel(object value)
		{
			return value;
		}

		#region Property
		[CallUpdateMethod]
		public PropertyInfo Property
		{
			get { return property; }
			private set { this.UpdatePropertyValue(ref property, value); }
		}

		PropertyInfo property;

		public static PropertyUpdatePropertyData PropertyProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ValueEditField), "Property");
		#endregion

		/// <summary>
		/// Property is invalidated after every attach, since its PropertyInfo was resolved against
		/// the previous model's type.
		/// </summary>
		protected override void AttachToModel()
		{
			base.AttachToModel();

			PropertyProperty.InvalidateProperty(this);
		}

		/// <summary>
		/// True only while Model_PropertyChanged is assigning Value; OnValueChanged reads it.
		/// </summary>
		bool updatingValue;

		/// <summary>
		/// A static method gives the weak listener a delegate with no target, so the field is found
		/// through the key instead. The finally clears the flag even if GetValue or ModelToView
		/// throws. The e argument is unused and may be null.
		/// </summary>
		protected static void Model_PropertyChanged(object sender, EventKey key, PropertyChangedEventArgs e)
		{
			var field = key.GetValue<ValueEditField>(0);
			field.updatingValue = true;
			try
			{
				field.Value = field.ModelToView(field.GetValue());
			}
			finally
			{
				field.updatingValue = false;
			}
		}

		/// <summary>
		/// Needs both Model and PropertyName. An empty name clears Property. A name the model's
		/// type lacks also leaves Property null, because GetProperty returns null, and GetValue
		/// then yields the model itself.
		/// </summary>
		protected void UpdateProperty()
		{
			if (Model != null && PropertyName != null)
			{
				if (PropertyName != string.Empty)
					Property = Model.GetType().GetProperty(PropertyName);
				else
					Property = null;

				var key = new EventKey(true, this, PropertyName);

				WeakEventHelpers.AddPropertyChangedListener(Model, key, PropertyName, new EventListenerHandler<PropertyChangedEventArgs>(Model_PropertyChanged));
				// Pulls the current value at once rather than waiting for the next change event.
				Model_PropertyChanged(Model, key, null);
			}
		}

		#region BindingConverter

		public IValueConverter BindingConverter
		{
			get { return BindingConverterProperty.GetPropertyValue<IValueConverter>(this, ref _BindingConverter); }
			set { BindingConverterProperty.UpdatePropertyValue<IValueConverter>(this, ref _BindingConverter, value); }
		} public static PropertyUpdatePropertyData BindingConverterProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ValueEditField), "BindingConverter");

		IValueConverter _BindingConverter;


		#endregion

		#region UpdateSourceTrigger

		public UpdateSourceTrigger UpdateSourceTrigger
		{
			get { return updateSourceTrigger; }
			set { this.UpdatePropertyValue(ref updateSourceTrigger, value); }
		}

		UpdateSourceTrigger updateSourceTrigger;

		#endregion

		#region BindingMode
		public BindingMode BindingMode { get { return BindingModeProperty.GetPropertyValue<BindingMode>(this, ref _BindingMode); } set { BindingModeProperty.UpdatePropertyValue<BindingMode>(this, ref _BindingMode, value); } } public static PropertyUpdatePropertyData BindingModeProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ValueEditField), "BindingMode"); 
        private BindingMode _BindingMode;
		#endregion

		/// <summary>
		/// Reuses lastBinding unless it is missing or stale. A changed UpdateSourceTrigger or
		/// BindingConverter yields a freshly built and customised binding.
		/// </summary>
		System.Windows.Data.BindingBase ICustomizeBindings.GetBinding(string path, System.Windows.Data.BindingBase lastBinding)
		{
			if (lastBinding == null || NeedNewBinding(lastBinding))
			{
				lastBinding = CreateBinding(path);
				CustomizeBinding(lastBinding);
			}

			return lastBinding;
		}

		protected virtual System.Windows.Data.BindingBase CreateBinding(string path)
		{
			return new System.Windows.Data.Binding(path);
		}

		/// <summary>
		/// Only the trigger and the converter are compared. A binding that differs in Mode alone is
		/// kept, and binding kinds other than Binding and MultiBinding are never replaced.
		/// </summary>
		protected virtual bool NeedNewBinding(System.Windows.Data.BindingBase binding)
		{
			var singleBinding = binding as Binding;
			if (singleBinding != null)
				return singleBinding.UpdateSourceTrigger != UpdateSourceTrigger || singleBinding.Converter != BindingConverter;
			else
			{
				var multiBinding = binding as MultiBinding;
				if (multiBinding != null)
					return multiBinding.UpdateSourceTrigger != UpdateSourceTrigger || multiBinding.Converter != BindingConverter;
			}

			return false;
		}

		/// <summary>
		/// A null BindingConverter or TargetNullValue leaves the binding's own value in place. A
		/// MultiBinding gets neither the converter nor NotifyOnValidationError here.
		/// </summary>
		protected virtual void CustomizeBinding(System.Windows.Data.BindingBase binding)
		{
			var singleBinding = binding as Binding;
			if (singleBinding != null)
			{
				singleBinding.UpdateSourceTrigger = UpdateSourceTrigger;
				singleBinding.Mode = BindingMode;
                if (BindingConverter != null)
                    singleBinding.Converter = BindingConverter;
				singleBinding.ValidatesOnExceptions = true;
				singleBinding.NotifyOnValidationError = true;
			}
			else
			{
				var multiBinding = binding as MultiBinding;
				if (multiBinding != null)
				{
					multiBinding.UpdateSourceTrigger = UpdateSourceTrigger;
					multiBinding.Mode = BindingMode;
					multiBinding.ValidatesOnExceptions = true;
				}
			}

			if (TargetNullValue != null)
				binding.TargetNullValue = TargetNullValue;
		}
	}
}
