/*
 * SimpleEditableView<TModelType> shows its model through one edit field. The lazy, weakly owned
 * EditField comes from CreateEditField, which takes the subclass's InstantiateEditField and may
 * point it at a property of this view. EditableView wraps that field in a new EditView. ChoiceView
 * is the string case, and its field is a ChoiceEditField watching the view's own Model property.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace AlviVik.XAMLUtilities
{
	public class ChoiceView : SimpleEditableView<string>
	{
		public ChoiceView()
		{}

        public ChoiceView(string model) : base(null, model) { }

		public System.Collections.IEnumerable Choices
		{
			get { return choices; }
			set { this.UpdatePropertyValue(ref choices, value); }
		}

		System.Collections.IEnumerable choices;

		public bool IsEditable
		{
			get { return isEditable; }
			set { this.UpdatePropertyValue(ref isEditable, value); }
		}

		bool isEditable;

		public System.Windows.Data.UpdateSourceTrigger UpdateSourceTrigger { get { return UpdateSourceTriggerProperty.GetPropertyValue<System.Windows.Data.UpdateSourceTrigger>(this, ref _UpdateSourceTrigger); } set { UpdateSourceTriggerProperty.UpdatePropertyValue<System.Windows.Data.UpdateSourceTrigger>(this, ref _UpdateSourceTrigger, value); } } public static PropertyUpdatePropertyData UpdateSourceTriggerProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ChoiceView), "UpdateSourceTrigger");  private System.Windows.Data.UpdateSourceTrigger _UpdateSourceTrigger;

		protected override ValueEditField InstantiateEditField()
		{
			// Choices, IsEditable and UpdateSourceTrigger are copied when the field is built, so
			// later changes to them here do not reach it.
			return new ChoiceEditField(this, "Model") { Choices = Choices, IsEditable = IsEditable, UpdateSourceTrigger = UpdateSourceTrigger };
		}
	}

	public abstract class SimpleEditableView<TModelType> : EditableViewModel<TModelType>
		where TModelType : class
	{
		public static PropertyUpdatePropertyData PropertyNameProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(SimpleEditableView<TModelType>), "PropertyName");

		public static PropertyUpdatePropertyData EditFieldProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(SimpleEditableView<TModelType>), "EditField");

		static SimpleEditableView()
		{
			ViewModelBase<TModelType, object>.ModelProperty.AddPropertyStores(typeof(SimpleEditableView), new LazyAttribute());
		}

		public SimpleEditableView()
		{
		}

		/// <summary>
		/// default(TModelType) is null here, because TModelType is a class.
		/// </summary>
		public SimpleEditableView(string name) : this(name, default(TModelType)) { }

		public SimpleEditableView(string name, TModelType model)
			: base(model)
		{
			Name = name;
		}

		public SimpleEditableView(TModelType model )
		: base(model) { }
		
		public string PropertyName { get { return PropertyNameProperty.GetPropertyValue<string>(this, ref _PropertyName); } set { PropertyNameProperty.UpdatePropertyValue<string>(this, ref _PropertyName, value); } } private string _PropertyName;

		[Lazy]
		[OwnedObject(Weak = true)]
		public ValueEditField EditField { get { return EditFieldProperty.GetPropertyValue<ValueEditField>(this, ref _EditField); } set { EditFieldProperty.UpdatePropertyValue<ValueEditField>(this, ref _EditField, value); } } private ValueEditField _EditField;

		/// <summary>
		/// Retargets only when PropertyName is set and the new field names no property of its own,
		/// and the field then reads that property from this view. ChoiceView's field already names
		/// Model, so it is left as is.
		/// </summary>
		protected virtual ValueEditField CreateEditField()
		{
			var editField = InstantiateEditField();
			if (PropertyName != null && editField != null && editField.PropertyName == null)
			{
				editField.Model = this;
				editField.PropertyName = PropertyName;
			}

			return editField;
		}

		protected abstract ValueEditField InstantiateEditField();

		public override object EditableView
		{
			// A new EditView on each read, built around the same lazily created EditField.
			get { return new EditView(EditField); }
		}
		
	}
}
