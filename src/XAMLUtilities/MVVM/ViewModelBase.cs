/*
 * Generic wrapper that holds a model of TModelType under an owner of TOwnerType and gives views
 * enable state, a view id, commands, ordering, copying and cloning. Setting Model runs
 * OnModelChanged with the old value, which detaches from the old model and attaches to the new
 * one; ValueEditField hooks in there. CreateModel draws on ModelCreator, while CreateNewModel
 * builds a fresh default instance. Clone creates an instance of the runtime type and then copies
 * the model and factory into it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Markup;

namespace AlviVik.XAMLUtilities
{
	[ContentProperty("Model")]
	public class ViewModelBase<TModelType, TOwnerType> :
		BaseOwnedObject<TOwnerType>,
		IWrapperViewModel<TModelType>, IComparable, ICopyable, ICloneable
        where TModelType : class where TOwnerType : class
	{
		public ViewModelBase()
		{
			IsEnabled = true;
		}

		/// <summary>
		/// Chains to the parameterless constructor, so IsEnabled is already true when Model is
		/// assigned.
		/// </summary>
		public ViewModelBase(TModelType model)
			: this()
		{
			Model = model;
		}
		
		#region IsEnabled

		public bool IsEnabled { get { return IsEnabledProperty.GetPropertyValue<bool>(this, ref _IsEnabled); } set { IsEnabledProperty.UpdatePropertyValue<bool>(this, ref _IsEnabled, value); } } public static PropertyUpdatePropertyData IsEnabledProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ViewModelBase<TModelType, TOwnerType>), "IsEnabled");  private bool _IsEnabled;
		#endregion

		#region ViewID

		string viewID;
		/// <summary>
		/// A null id falls back to Name for an INamedObject, so TemplateViewBase views use their
		/// name; otherwise the getter returns null.
		/// </summary>
		public string ViewID
		{
			get
			{
				if (viewID == null)
				{
					var namedObject = this as INamedObject;
					if (namedObject != null)
						return namedObject.Name;
				}

				return viewID;
			}
			set { this.UpdatePropertyValue(ref viewID, value); }
		}

		#endregion

		#region DragModel

		public virtual object DragModel
		{
			get { return Model; }
		}

		#endregion

		#region Model
		[CallOnChangedMethod(PassOldValue = true)]
		[Lazy]
		public TModelType Model { get { return ModelProperty.GetPropertyValue<TModelType>(this, ref _Model); } set { ModelProperty.UpdatePropertyValue<TModelType>(this, ref _Model, value); } } public static PropertyUpdatePropertyData ModelProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ViewModelBase<TModelType, TOwnerType>), "Model");  private TModelType _Model;

		/// <summary>
		/// Null when no ModelCreator is set.
		/// </summary>
		public virtual TModelType CreateModel()
		{
			if (ModelCreator != null)
				return ModelCreator();

			return default(TModelType);
		}

		/// <summary>
		/// Detach runs before attach, and each is skipped for null. Replacing model A with null
		/// only detaches from A.
		/// </summary>
		protected virtual void OnModelChanged(TModelType oldValue)
		{
			if (oldValue != null)
				DetachFromModel(oldValue);

			if (Model != null)
				AttachToModel();
		}

		[DependentProperty("Model")]
		public Func<TModelType> ModelCreator { get { return ModelCreatorProperty.GetPropertyValue<Func<TModelType>>(this, ref _ModelCreator); } set { ModelCreatorProperty.UpdatePropertyValue<Func<TModelType>>(this, ref _ModelCreator, value); } } public static PropertyUpdatePropertyData ModelCreatorProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ViewModelBase<TModelType, TOwnerType>), "ModelCreator");  private Func<TModelType> _ModelCreator;
		
		protected virtual void DetachFromModel(TModelType oldValue) { }

		protected virtual void AttachToModel()
		{
		}
		#endregion

		public void AssignOwnership(IOwnedObject viewModel)
		{
			viewModel.Owner = this;
		}

		#region ViewModelFactory

		IViewModelFactory viewModelFactory;
		public IViewModelFactory ViewModelFactory
		{
			get { return viewModelFactory; }
			set { this.UpdatePropertyValue(ref viewModelFactory, value); }
		}

		public virtual IViewModelFactory GetFactory()
		{
			return ViewModelFactory;
		}

		#endregion

		#region IWrapperViewModel Members

		object IWrapperViewModel.Model
		{
			get { return Model; }
			// The cast throws InvalidCastException for a value that is not a TModelType, and
			// CanWrapModel lets callers check first.
			set { Model = (TModelType)value; }
		}

		/// <summary>
		/// False for null.
		/// </summary>
		public bool CanWrapModel(object model)
		{
			return typeof(TModelType).IsInstanceOfType(model);
		}

		#endregion

		/// <summary>
		/// Hands dropped files to an owner that is an IViewModel. An owner that is another
		/// ViewModelBase passes them further up, and without such an owner the files are ignored.
		/// </summary>
		public virtual void AcceptFileDrop(string[] fileNames)
		{
			var viewModel = Owner as IViewModel;
			if (viewModel != null)
				viewModel.AcceptFileDrop(fileNames);
		}

		#region IWrapperViewModel Members


		object IWrapperViewModel.CreateNewModel()
		{
			return CreateNewModel();
		}

		/// <summary>
		/// string has no parameterless constructor, so it gets an empty string. Any other type
		/// needs a public parameterless constructor, or Activator throws.
		/// </summary>
		protected virtual TModelType CreateNewModel()
		{
			if (typeof(TModelType) == typeof(string))
				return (TModelType)(object)string.Empty;
			else
				return Activator.CreateInstance<TModelType>();
		}

		#endregion

		#region IComparable Members

		/// <summary>
		/// An object that is not this wrapper type, or that has no model, sorts before this one
		/// with result 1; otherwise the two models are compared.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			var viewModel = obj as ViewModelBase<TModelType, TOwnerType>;
			if (viewModel != null && viewModel.Model != null)
			{
				return CompareModelTo(viewModel.Model);
			}

			return 1;
		}

		/// <summary>
		/// Uses the model's own IComparable order when it has one. Otherwise it compares hash
		/// codes, an arbitrary but consistent order for unchanged objects. A null model sorts first
		/// with -1.
		/// </summary>
		public virtual int CompareModelTo(TModelType other)
		{
			var comparable = Model as IComparable;
			if (comparable != null)
				return comparable.CompareTo(other);

			if (Model != null)
				return Model.GetHashCode().CompareTo(other.GetHashCode());

			return -1;
		}

		#endregion

		#region ICopyable Members

		/// <summary>
		/// other must be an IWrapperViewModel. Model becomes a ListHelpers.Clone of the other model
		/// only when that model is a TModelType, and otherwise the current model stays. The factory
		/// is always taken over.
		/// </summary>
		public virtual void Copy(object other)
		{
			var wrapper = other as IWrapperViewModel;

			var otherModel = wrapper.Model as TModelType;
			if (otherModel != null)
				Model = (TModelType)ListHelpers.Clone(otherModel, null);

			ViewModelFactory = wrapper.GetFactory();
		}

		#endregion

		#region ICloneable Members

		public virtual object Clone()
		{
			var clone = InstantiateClone();
			clone.Copy(this);

			return clone;
		}

		/// <summary>
		/// Passes Model to the constructor, so the runtime type needs a public constructor taking
		/// one model. Copy then replaces that model with a clone.
		/// </summary>
		protected virtual ICopyable InstantiateClone()
		{
			return Activator.CreateInstance(GetType(), Model) as ICopyable;
		}

		#endregion

		#region ViewModelCommands

		[OwnedList]
		[Lazy]
		public ObservableList<CommandView> ViewModelCommands { get { return ViewModelCommandsProperty.GetPropertyValue<ObservableList<CommandView>>(this, ref _ViewModelCommands); } set { ViewModelCommandsProperty.UpdatePropertyValue<ObservableList<CommandView>>(this, ref _ViewModelCommands, value); } } public static PropertyUpdatePropertyData ViewModelCommandsProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ViewModelBase<TModelType, TOwnerType>), "ViewModelCommands");  private ObservableList<CommandView> _ViewModelCommands;

		#endregion
	}

	public class ViewModelBase<TModelType> : ViewModelBase<TModelType, object>
		where TModelType : class
	{
		public ViewModelBase()
		{
		}

		public ViewModelBase(TModelType model) : base(model) { }
	}
}
