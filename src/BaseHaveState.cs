/*
 * Provides a view-model base that holds one current state object, a command that switches it, and
 * a HostState flag saying whether the instance may host states. Each property keeps its value in a
 * private field but reads and writes it through a static PropertyUpdatePropertyData descriptor
 * that receives the field by ref. ChangeStateCommand executes by setting CurrentState on its
 * owner, and subclasses react to the change through the OnCurrentStateChanged override. The
 * shorter generic and non-generic classes only fix the remaining type parameters to object.
 */
using System;
using System.Windows.Input;

namespace AlviVik.XAMLUtilities
{
    public class BaseHaveState<TModelType, TOwnerType> : ViewModelBase<TModelType, TOwnerType>, IHaveState
        where TModelType : class
        where TOwnerType : class
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each BaseHaveState&lt;X,
        /// Y&gt; registers its own descriptors under its own typeof.
        /// </summary>
        public static PropertyUpdatePropertyData CurrentStateProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(BaseHaveState<TModelType, TOwnerType>), "CurrentState");
        public static PropertyUpdatePropertyData ChangeStateCommandProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(BaseHaveState<TModelType, TOwnerType>), "ChangeStateCommand");
        public static PropertyUpdatePropertyData HostStateProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(BaseHaveState<TModelType, TOwnerType>), "HostState");

        private object _CurrentState;
        private ICommand _ChangeStateCommand;
        /// <summary>
        /// Starts true, so a new instance may act as a state host; StateManagement's coercion
        /// passes over instances set to false and looks for an owner whose flag is true.
        /// </summary>
        private bool _HostState = true;

        public BaseHaveState() {
        }

        public BaseHaveState(TModelType model)
            : base(model) {
        }

        [CallOnChangedMethod]
        public object CurrentState {
            get { return BaseHaveState<TModelType, TOwnerType>.CurrentStateProperty.GetPropertyValue<object>(this, ref this._CurrentState); }
            set { BaseHaveState<TModelType, TOwnerType>.CurrentStateProperty.UpdatePropertyValue<object>(this, ref this._CurrentState, value); }
        }

        protected virtual void OnCurrentStateChanged() {
        }

        [NameObject]
        [OwnedObject]
        [Lazy]
        public ICommand ChangeStateCommand {
            get { return BaseHaveState<TModelType, TOwnerType>.ChangeStateCommandProperty.GetPropertyValue<ICommand>(this, ref this._ChangeStateCommand); }
            set { BaseHaveState<TModelType, TOwnerType>.ChangeStateCommandProperty.UpdatePropertyValue<ICommand>(this, ref this._ChangeStateCommand, value); }
        }

        /// <summary>
        /// Returns a new ChangeStateCommand on each call; that command assigns its parameter to
        /// CurrentState on its owning IHaveState.
        /// </summary>
        protected ICommand CreateChangeStateCommand() {
            return new ChangeStateCommand();
        }
        public bool HostState {
            get { return BaseHaveState<TModelType, TOwnerType>.HostStateProperty.GetPropertyValue<bool>(this, ref this._HostState); }
            set { BaseHaveState<TModelType, TOwnerType>.HostStateProperty.UpdatePropertyValue<bool>(this, ref this._HostState, value); }
        }
    }
    /// <summary>
    /// Fixes the owner type to object for view models that need only a model type; the non-generic
    /// BaseHaveState below also fixes the model type.
    /// </summary>
    public class BaseHaveState<TModelType>
        : BaseHaveState<TModelType, object>
        where TModelType : class { public BaseHaveState() { }
        public BaseHaveState(TModelType model) : base(model) { } }

    public class BaseHaveState
        : BaseHaveState<object> { public BaseHaveState() { }
        public BaseHaveState(object model) : base(model) { } }

    public class ViewModelBase : ViewModelBase<object, object>
    {
        public ViewModelBase() {
        }

        public ViewModelBase(object model) : base(model) { }
    }
}
