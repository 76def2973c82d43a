/*
 * Base for view models shown as a list of edit components. Subclasses override
 * CreateEditableComponents. GetEditableComponents walks that sequence lazily and sets the owner of
 * each IOwnedObject as it goes. EditableView wraps the result in a new ListViewModel styled by the
 * key "EditStyle". Name, Header and InfoObject are stored through property data, and Header is
 * built by FormattingHelpers. The two shorter classes fix the owner type to object and then the
 * model type to INotifyPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Documents;
using System.Windows.Controls;

namespace AlviVik.XAMLUtilities
{
	public abstract class EditableViewModel<TModelType, TOwnerType> :
		ViewModelBase<TModelType, TOwnerType>,
		IEditableViewModel
        where TModelType : class where TOwnerType : class
	{
		/// <summary>
		/// Adds a DependentProperty("Header") marking to the inherited Owner property for this
		/// type, linking Header to Owner.
		/// </summary>
		static EditableViewModel()
		{
			BaseOwnedObject<TOwnerType>.OwnerProperty.AddPropertyStores(typeof(EditableViewModel<TModelType, TOwnerType>), new DependentPropertyAttribute("Header"));
		}

		public EditableViewModel() { }

		public EditableViewModel(TModelType model)
			: base(model)
		{
		}

		/// <summary>
		/// Sets Name after the model, through the single-argument constructor.
		/// </summary>
		public EditableViewModel(string name, TModelType model)
			: this(model)
		{
			Name = name;
		}

		#region Name
		public string Name { get { return NameProperty.GetPropertyValue<string>(this, ref _Name); } set { NameProperty.UpdatePropertyValue<string>(this, ref _Name, value); } } public static PropertyUpdatePropertyData NameProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(EditableViewModel<TModelType, TOwnerType>), "Name");  private string _Name;
		#endregion

		#region Header
		[Lazy]
		public Inline Header { get { return HeaderProperty.GetPropertyValue<Inline>(this, ref _Header); } set { HeaderProperty.UpdatePropertyValue<Inline>(this, ref _Header, value); } } public static PropertyUpdatePropertyData HeaderProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(EditableViewModel), "Header");  private Inline _Header;

		public Inline CreateHeader()
		{
			return FormattingHelpers.GetHeader(this);
		}
		#endregion

		#region IEditableObject Members

		/// <summary>
		/// Builds a new list on every read, so the components are enumerated again and their owners
		/// reassigned each time.
		/// </summary>
		public virtual object EditableView
		{
			get
			{
				return new ListViewModel(GetEditableComponents(this)) { ItemContainerStyleSelector = new ByKeyStyleSelector("EditStyle") };
			}
		}

		public IEnumerable<object> EditableComponents { get { return GetEditableComponents(this); } }

		/// <summary>
		/// Owners are set as each item is reached, so they are assigned only when the result is
		/// enumerated. Nothing is set on an item that is not an IOwnedObject.
		/// </summary>
		public IEnumerable<object> GetEditableComponents(object owner)
		{
			foreach (var component in CreateEditableComponents())
			{
				var owned = component as IOwnedObject;
				if (owned != null)
					owned.Owner = owner;

				yield return component;
			}
		}

		public virtual void ClearEditableComponents()
		{

		}

		/// <summary>
		/// Yields nothing by default, which gives an empty list.
		/// </summary>
		protected virtual IEnumerable<object> CreateEditableComponents()
		{
			yield break;
		}
		#endregion

		#region InfoObject
		public object InfoObject { get { return InfoObjectProperty.GetPropertyValue<object>(this, ref _InfoObject); } set { InfoObjectProperty.UpdatePropertyValue<object>(this, ref _InfoObject, value); } } public static PropertyUpdatePropertyData InfoObjectProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(EditableViewModel<TModelType, TOwnerType>), "InfoObject");  private object _InfoObject;
		#endregion
	}

	public abstract class EditableViewModel<TModelType> : EditableViewModel<TModelType, object>
		where TModelType : class
	{
		public EditableViewModel()
		{
		}

		public EditableViewModel(TModelType model) : base(model) { }

		public EditableViewModel(string name, TModelType model) : base(name, model) { }
	}

	public abstract class EditableViewModel : EditableViewModel<INotifyPropertyChanged>
	{
		public EditableViewModel()
		{
		}

		public EditableViewModel(INotifyPropertyChanged model) : base(model) { }

		public EditableViewModel(string name, INotifyPropertyChanged model) : base(name, model) { }

		public static object UseThisPlaceholder = new object();
	}
}
