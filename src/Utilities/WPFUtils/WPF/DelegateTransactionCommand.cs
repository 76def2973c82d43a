namespace AlviVik.XAMLUtilities
{
    using System;

    /// <summary>
    /// This is a specialized DelegateCommand for performing a transaction.
    /// </summary>
    /// <typeparam name="TParameterType">The command's parameter type.</typeparam>
    /// <typeparam name="TOwnerType">Owner Type</typeparam>
    public class DelegateTransactionCommand<TParameterType, TOwnerType> : TransactionCommand<TParameterType, TOwnerType>
        where TParameterType : class
        where TOwnerType : class
    {
        /// <summary>
        /// Handle the execution
        /// </summary>
        public Action<TParameterType> Execute { get; set; }

        /// <summary>
        /// Action to perform on RevertState.
        /// </summary>
        public Action OnRevertState { get; set; }

        /// <summary>
        /// Action to perform on RevertChanges.
        /// </summary>
        public Action OnRevertChanges { get; set; }

        /// <summary>
        /// Action to perform on CommitChanges.
        /// </summary>
        public Action OnCommitChanges { get; set; }

        /// <summary>
        /// This method gets called to revert the model back to its original state.
        /// </summary>
        public override void RevertState()
        {
            // The base runs first, so the hook sees CurrentObject already cleared.
            base.RevertState();

            if (this.OnRevertState != null)
            {
                this.OnRevertState();
            }
        }

        /// <summary>
        /// This method gets called to revert the templateModel back to the state at the beginning of the transaction.
        /// </summary>
        public override void RevertChanges()
        {
            // The hook runs after the base work, so it observes the reverted model.
            base.RevertChanges();

            if (this.OnRevertChanges != null)
            {
                this.OnRevertChanges();
            }
        }

        /// <summary>
        /// This method gets called to save the templateModel's current state to the saved state once the transaction is complete.
        /// </summary>
        public override void CommitChanges()
        {
            // The hook runs after the base commit, which has already saved through the application
            // owner.
            base.CommitChanges();

            if (this.OnCommitChanges != null)
            {
                this.OnCommitChanges();
            }
        }

        /// <summary>
        /// Handle the actual query
        /// </summary>
        /// <param name="parameter">
        /// The parameter used to affect the execution.
        /// </param>
        protected override void ExecuteOverride(TParameterType parameter)
        {
            // A null Execute makes this a no-op. EditingCommand calls this last, after the edit
            // state is set up.
            if (this.Execute != null)
            {
                this.Execute(parameter);
            }
        }
    }

    /// <summary>
    /// This is a specialized DelegateCommand for performing a transaction without a specific owner type.
    /// </summary>
    /// <typeparam name="TParameterType">The command's parameter type.</typeparam>
    public class DelegateTransactionCommand<TParameterType> : DelegateTransactionCommand<TParameterType, object>
        where TParameterType : class
    {
    }
}
