namespace AlviVik.XAMLUtilities
{
    /// <summary>
    /// A transaction command that puts a view model into an edit state on its host.
    /// </summary>
    public abstract class EditingCommand : DelegateTransactionCommand<IWrapperViewModel, IOwnedObject>
    {
        /// <summary>
        /// Backing field for <see cref="PreviousState"/>.
        /// </summary>
        private object previousState;

        /// <summary>
        /// Backing field for <see cref="EditHost"/>.
        /// </summary>
        private IHaveState editHost;

        /// <summary>
        /// The state of the edit host before the edit started.
        /// </summary>
        public object PreviousState
        {
            get { return this.previousState; }
            set { this.UpdatePropertyValue("PreviousState", ref this.previousState, value); }
        }

        /// <summary>
        /// The object hosting the edit state.
        /// </summary>
        public IHaveState EditHost
        {
            get { return this.editHost; }
            set { this.UpdatePropertyValue("EditHost", ref this.editHost, value); }
        }

        /// <summary>
        /// This method gets called to revert the model back to its original state.
        /// </summary>
        public override void RevertState()
        {
            // The edited child is unlinked before the root's own link is cleared. When the root
            // edits itself, only the root link is cleared.
            IRootEditableViewModel root = this.CurrentObject as IRootEditableViewModel;
            if (root != null)
            {
                if (root.ThingToEdit != root)
                {
                    root.ThingToEdit.ThingToEdit = null;
                }

                root.ThingToEdit = null;
                root.ClearEditableComponents();
            }

            // This puts back what the host showed before the edit.
            if (this.EditHost != null)
            {
                this.EditHost.CurrentState = this.PreviousState;
            }

            this.EditHost = null;

            // This undoes the registration made in EnterEditState.
            IApplicationState applicationState = this.GetOwner<IApplicationState>();
            if (applicationState != null)
            {
                applicationState.StatesToClose.Remove(this.GetOwner<IState>());
            }

            // The base runs last, because it clears CurrentObject, which the steps above read.
            base.RevertState();
        }

        /// <summary>
        /// Checks whether the model of the parameter is already being edited.
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        /// <returns>Whether or not the model is already in edit mode.</returns>
        protected bool AlreadyInEditMode(IWrapperViewModel parameter)
        {
            // Root editors report their own edit host. Other wrappers use the Owner's nearest
            // IHaveState, so Owner must be set in that case.
            IRootEditableViewModel root = parameter as IRootEditableViewModel;
            IHaveState host;
            if (root == null)
            {
                host = this.Owner.GetOwner<IHaveState>();
            }
            else
            {
                host = root.GetEditHost();
            }

            if (host != null)
            {
                IOwnedObject currentState = host.CurrentState as IOwnedObject;
                // This counts as already editing only when the host shows an edit state for the
                // same model instance. That state must also be an IWrapperViewModel for the cast
                // to succeed.
                if (host.CurrentState is IEditState
                    && currentState != null
                    && ((IWrapperViewModel)currentState).Model == parameter.Model)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Called when the edit state is entered.
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        protected virtual void EnterEditState(IWrapperViewModel parameter)
        {
            IApplicationState applicationState = this.GetOwner<IApplicationState>();
            if (applicationState != null)
            {
                applicationState.StatesToClose.Add(this.GetOwner<IState>());
            }
        }

        /// <summary>
        /// Handle the actual execution
        /// </summary>
        /// <param name="parameter">
        /// The parameter used to affect the execution.
        /// </param>
        protected override void ExecuteOverride(IWrapperViewModel parameter)
        {
            if (this.AlreadyInEditMode(parameter))
            {
                return;
            }

            // EnterEditState runs before the host switches state, so subclass work such as adding
            // to a list or taking a backup happens first.
            this.EnterEditState(parameter);

            IRootEditableViewModel root = parameter as IRootEditableViewModel;
            object editState;
            if (root != null)
            {
                editState = root.GetEditState(this);
                this.EditHost = root.GetEditHost();
            }
            else
            {
                editState = parameter;
                this.EditHost = this.Owner.GetOwner<IHaveState>();
            }

            // This is set before the base delegate runs, so commit and revert can see it.
            this.CurrentObject = parameter;
            if (this.EditHost != null)
            {
                // The old state is kept so RevertState can put the host back. It is only recorded
                // when a host exists.
                this.PreviousState = this.EditHost.CurrentState;
                this.EditHost.CurrentState = editState;
            }

            base.ExecuteOverride(parameter);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        protected EditingCommand()
        {
        }
    }
}
