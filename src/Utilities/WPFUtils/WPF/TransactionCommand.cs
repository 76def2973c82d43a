namespace AlviVik.XAMLUtilities
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// A TransactionCommand used in an edit situation.
    /// </summary>
    /// <typeparam name="TParameterType">Type of command's parameter</typeparam>
    /// <typeparam name="TOwnerType">Owner Type</typeparam>
    public abstract class TransactionCommand<TParameterType, TOwnerType> : CommandBase<TParameterType, TOwnerType>, ITransactionCommand
        where TParameterType : class
        where TOwnerType : class
    {
        private TParameterType currentObject;

        /// <summary>
        /// Gets the object being acted upon by this command.
        /// </summary>
        public TParameterType CurrentObject
        {
            get { return this.currentObject; }
            set { this.UpdatePropertyValue("CurrentObject", ref this.currentObject, value); }
        }

        /// <summary>
        /// Backing field to <see cref="ActionCommand"/>.
        /// </summary>
        private INamedCommand _ActionCommand;
        /// <summary>
        /// This represents the command used to "Commit" the transaction. 
        /// </summary>
        [OwnedObject]
        [Lazy]
        public INamedCommand ActionCommand
        {
            get { return ActionCommandProperty.GetPropertyValue(this, ref this._ActionCommand); }
            set { ActionCommandProperty.UpdatePropertyValue(this, ref this._ActionCommand, value); }
        }

        /// <summary>
        /// This builds the commit/cancel command. Save chooses between commit and revert, and
        /// EndTransaction then also leaves the edit. For example, Save=false with
        /// EndTransaction=true reverts the changes, then restores state.
        /// </summary>
        protected INamedCommand CreateActionCommand()
        {
            return new DelegateCommand<TransactionParameter>
            {
                Execute = parameter =>
                {
                    if (parameter.Save)
                    {
                        this.CommitChanges();
                    }
                    else
                    {
                        this.RevertChanges();
                    }

                    // RevertState must come after commit or revert, because it clears the
                    // CurrentObject those steps use.
                    if (parameter.EndTransaction)
                    {
                        this.RevertState();
                    }
                },
            };
        }

        /// <summary>
        /// This method gets called to revert the templateModel back to the state at the beginning of the transaction.
        /// </summary>
        public virtual void RevertChanges()
        {
            // Only root editable view models carry their own revert; for other objects this does
            // nothing.
            IRootEditableViewModel root = this.CurrentObject as IRootEditableViewModel;
            if (root != null)
            {
                root.RevertChanges();
            }
        }

        /// <summary>
        /// This method gets called to save the templateModel's current state to the saved state once the transaction is complete.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "CommandBase class takes care of this.")]
        public virtual void CommitChanges()
        {
            IRootEditableViewModel root = this.CurrentObject as IRootEditableViewModel;
            if (root != null)
            {
                root.CommitChanges();
            }
            // This saves through the IApplicationViewModel owner on every commit, so such an owner
            // must exist.
            this.GetOwner<IApplicationViewModel>().Save();
        }

        /// <summary>
        /// This method gets called to revert the model back to its original state.
        /// </summary>
        public virtual void RevertState()
        {
            // Ending the transaction forgets the object. Overrides clear their own state before
            // calling this.
            this.CurrentObject = null;
        }

        /// <summary>
        /// Backing field for <see cref="CreateCopy"/>.
        /// </summary>
        private bool createCopy;
        /// <summary>
        /// Whether or not an edit command should create a copy if the current model is official data.
        /// This is meant to be used when you need to create a custom version of an official model.
        /// Code-derived UserControls should handle this in the OnAfterEdit method.
        /// </summary>
        public bool CreateCopy
        {
            get { return this.createCopy; }
            set { this.UpdatePropertyValue("CreateCopy", ref this.createCopy, value); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        protected TransactionCommand()
        {
        }

        #region Property Update Data Helpers

        /// <summary>PropertyDef for ActionCommand.</summary>
        public static PropertyUpdatePropertyData ActionCommandProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(TransactionCommand<TParameterType, TOwnerType>), "ActionCommand");

        #endregion // Property Update Data Helpers
    }
}
