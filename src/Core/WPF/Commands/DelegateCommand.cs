namespace AlviVik.XAMLUtilities
{
    using System;

    /// <summary>
    /// This is a specialized DelegateCommand with a required Parameter type.
    /// This is intended to be extended.
    /// </summary>
    /// <typeparam name="TParameterType">The command's parameter type.</typeparam>
    public class DelegateCommand<TParameterType> : CommandBase<TParameterType>
    {
        /// <summary>The predicate to execute when determining if the command can be executed.</summary>
        private Predicate<TParameterType> canExecute;

        /// <summary>The delegate to execute when Execute is called on the command.</summary>
        private Action<TParameterType> execute;

        /// <summary>
        /// Gets or sets an action that help determine if the command can be executed.
        /// </summary>
        public Predicate<TParameterType> CanExecute
        {
            get
            {
                return this.canExecute;
            }

            set
            {
                this.UpdatePropertyValue("CanExecute", ref this.canExecute, value);
            }
        }

        /// <summary>
        /// Gets or sets an action to perform on execute.
        /// </summary>
        public Action<TParameterType> Execute
        {
            get
            {
                return this.execute;
            }

            set
            {
                this.UpdatePropertyValue("Execute", ref this.execute, value);
            }
        }

        /// <summary>
        /// Check to see if we can execute this command
        /// </summary>
        /// <param name="parameter">The command's parameter.</param>
        /// <returns>
        /// Whether or not we are allowed to be executed.
        /// </returns>
        protected override bool CanExecuteOverride(TParameterType parameter)
        {
            // We execute without warning if we don't have a predicate
			if (this.CanExecute != null) {
				// When a predicate is set, its answer alone decides, even if Execute is null.
				return this.CanExecute(parameter);
			}

			// Without a predicate, the command is enabled exactly when there is a delegate to run.
			return this.Execute != null;
		}

        /// <summary>
        /// Handle the actual query
        /// </summary>
        /// <param name="parameter">
        /// The parameter used to affect the execution.
        /// </param>
        protected override void ExecuteOverride(TParameterType parameter)
        {
            // Running with no delegate does nothing rather than failing.
            if (this.Execute != null)
            {
                this.Execute(parameter);
            }
        }
    }

    /// <summary>
    /// This is a specialized DelegateCommand.
    /// This is intended to be extended.
    /// </summary>
	public class DelegateCommand : DelegateCommand<object> {
    }
}
