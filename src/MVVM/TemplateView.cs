/*
 * Layers of view-model base classes for views that carry a model, a Name and an Icon. Shorter
 * generic forms fill the owner type and then the model type with object, and EditView is the plain
 * untyped form. GroupEditView and ListEditView supply edit components. GroupEditView takes them
 * from its ItemFields list and lays them out with its ItemsPanel, while ListEditView offers the
 * list it wraps.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace AlviVik.XAMLUtilities
{
	public class TemplateViewBase<TModelType, TOwnerType> : 
		ViewModelBase<TModelType, TOwnerType>,
		INamedObject, IHasIcon
        where TModelType : class where TOwnerType : class
	{
		static TemplateViewBase()
		{
			
		}

		public TemplateViewBase() { }

		public TemplateViewBase(TModelType model) : base(model) { }

		public string Name
		{
			get { return name; }
			set { this.UpdatePropertyValue(ref name, value); }
		}

		string name;

		#region Icon

		public object Icon
		{
			get { return icon; }
			set { this.UpdatePropertyValue(ref icon, value); }
		}

		object icon;

		#endregion
	}

	/// <summary>
	/// Fixes the owner type to object, so only the model type has to be given.
	/// </summary>
	public class TemplateViewBase<TModelType> : TemplateViewBase<TModelType, object>
        where TModelType : class
	{
		public TemplateViewBase()
		{
		}

		public TemplateViewBase(TModelType model) : base(model) { }
	}

	public class TemplateViewBase : TemplateViewBase<object>
	{
		public TemplateViewBase() { }

		public TemplateViewBase(object model) : base(model) { }
	}

	public class EditView : TemplateViewBase
	{
		public EditView() { }

		public EditView(object model) : base(model) { }
	}

	public class GroupEditView : EditableViewModel
	{
		public GroupEditView(INotifyPropertyChanged model) : base(model)
		{
			// ItemFields starts as a new list, so the components sequence is not null before any
			// fields are added.
			ItemFields = new ObservableList<object>();
		}

		public IEnumerable<object> ItemFields
		{
			get { return itemFields; }
			set { this.UpdatePropertyValue(ref itemFields, value); }
		}

		IEnumerable<object> itemFields;


		public System.Windows.Controls.ItemsPanelTemplate ItemsPanel { get { return ItemsPanelProperty.GetPropertyValue<System.Windows.Controls.ItemsPanelTemplate>(this, ref _ItemsPanel); } set { ItemsPanelProperty.UpdatePropertyValue<System.Windows.Controls.ItemsPanelTemplate>(this, ref _ItemsPanel, value); } } public static PropertyUpdatePropertyData ItemsPanelProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(GroupEditView), "ItemsPanel");  private System.Windows.Controls.ItemsPanelTemplate _ItemsPanel;

		public override object EditableView
		{
			get
			{
				// The base getter builds a new ListViewModel on each read, so the cast holds and
				// the panel is copied onto every fresh view.
				var view = base.EditableView as ListViewModel;
				view.ItemsPanel = ItemsPanel;

				return view;
			}
		}

		/// <summary>
		/// Each item becomes an edit component, and each IOwnedObject among them gets this view as
		/// its owner when read through EditableComponents.
		/// </summary>
		protected override IEnumerable<object> CreateEditableComponents()
		{
			return ItemFields;
		}
	}

	public class ListEditView : EditableViewModel<ListViewModel>
	{
		public ListEditView(string name, ListViewModel model) : base(name, model) { }
		public ListEditView(ListViewModel model) : base(model) { }

		/// <summary>
		/// The wrapped list is the single component.
		/// </summary>
		protected override IEnumerable<object> CreateEditableComponents()
		{
			yield return Model;
		}
	}
	
}
