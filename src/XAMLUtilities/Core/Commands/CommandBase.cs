using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Standard base class for most commands, which is hardcoded and helps speed up performance and reduce memory usage, does not allow setting an executable and a can executable like <see cref="RelayCommand{T}"/>, as they are very expensive performance wise.
	/// </summary>
	/// <typeparam name="TOwnerType">The owning type</typeparam>
	/// <typeparam name="TParameterType">The parameter type used by this particular command</typeparam>
	public abstract class CommandBase<TParameterType, TOwnerType>: BaseOwnedObject<TOwnerType>, INamedCommand where TOwnerType: class
	{
		private string name;
		private object icon;
	    private string description; 
        /// <summary>
        /// Each closed generic type gets its own static field and its own lookup.
        /// </summary>
        public static PropertyUpdatePropertyData CloneParameterProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(CommandBase<TParameterType, TOwnerType>), "CloneParameter");

		/// <summary>
		/// Executes this particular command
		/// </summary>
		/// <param name="parameter">Parameter for the command, can be null sometimes, make sure to null check efficiently</param>
		protected abstract void ExecuteOverride(TParameterType parameter);

		/// <summary>
		/// Checks the type of the parameter before passing it to the can run command
		/// </summary>
		/// <param name="parameter">Command parameter</param>
		/// <returns>True if the command can execute, false otherwise</returns>
		bool ICommand.CanExecute(object parameter)
		{
			// Null is accepted only when TParameterType can hold null. For a value-type parameter,
			// null makes CanExecute return false instead of throwing on the unbox.
			if((parameter == null && default(TParameterType) == null) || parameter is TParameterType)
			{
				return CanExecuteOverride((TParameterType)parameter);
			}

			return false;
		}

		/// <summary>
		/// Can be overridden to provide more complex logic for if the command can execute
		/// </summary>
		/// <param name="parameter">Command parameter</param>
		/// <returns>True if the command can execute, false otherwise</returns>
		protected virtual bool CanExecuteOverride(TParameterType parameter)
		{
		    return true;
		}


		/// <summary>
		/// The event for determining if this command can execute anymore, uses weak references
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add
			{
			    // Only the handler delegate is weakly held, so callers must keep that delegate
			    // alive to keep receiving the event. Dead entries are pruned on every add and
			    // remove.
			    canExecuteChanged.RemoveAll( w => !w.IsAlive );
				canExecuteChanged.Add(new WeakReference(value));
			}
			remove
			{
			    canExecuteChanged.RemoveAll( w => !w.IsAlive );
				// Matches by delegate equality, so a new delegate with the same target and method
				// removes the entry.
				canExecuteChanged.RemoveAll( w => Equals( w.Target, value ) );
			}
		}

		/// <summary>
		/// Calls the handlers of the CanExecuteChanged event that are still alive
		/// </summary>
		public void FireCanExecuteChanged()
		{
            // The count check skips pruning when nobody is subscribed. A target collected after
            // pruning reads as null and is skipped.
            if(canExecuteChanged.Count > 0)
			{
			    canExecuteChanged.RemoveAll(w => !w.IsAlive);
                foreach (var thisWeak in canExecuteChanged)
                {
                    ((EventHandler)thisWeak.Target)?.Invoke(this, EventArgs.Empty);
                }
			}	
		}

		/// <summary>
		/// Calls the virtual version, checking and casting the type of the parameter
		/// </summary>
		/// <param name="parameter">The parameter for the command</param>
		void ICommand.Execute(object parameter)
		{
            // Unlike CanExecute, the parameter type is not checked here. A mismatched parameter,
            // or a null for a value type, throws on the cast.
            if (CloneParameter)
		        parameter = ListHelpers.Clone(parameter);

			ExecuteOverride((TParameterType)parameter);
		}

		/// <summary>
		/// The name of this particular command
		/// </summary>
		public string Name
		{
			get { return name; }
			set { this.UpdatePropertyValue<CommandBase<TParameterType, TOwnerType>, string>( "Name", ref name, value ); }
		}

		/// <summary>
		/// The icon for this command
		/// </summary>
		public object Icon
		{
			get { return icon; }
			set { this.UpdatePropertyValue<CommandBase<TParameterType, TOwnerType>, object>( "Icon", ref icon, value ); }
		}

	    /// <summary>
		/// A description of this particular command
		/// </summary>
		public string Description
		{
			get { return description; }
			set { this.UpdatePropertyValue<CommandBase<TParameterType, TOwnerType>, string>( "Description", ref description, value ); }
		}

	    /// <summary>
	    /// Calls CanExecuteChanged, used by the is running async command
	    /// </summary>
	    protected void OnIsRunningChanged()
	    {
	        FireCanExecuteChanged();
	    }

	    private List<WeakReference> canExecuteChanged = new List<WeakReference>();

	    private bool _CloneParameter;


	    /// <summary>
	    /// If true, the parameter passed in is cloned before the command is executed
	    /// </summary>
	    public bool CloneParameter
	    {
            // Read and written through CloneParameterProperty rather than the field alone, so
            // storage attributes on the property take part.
            get { return CloneParameterProperty.GetPropertyValue<bool>(this, ref _CloneParameter); }
            set { CloneParameterProperty.UpdatePropertyValue(this, ref _CloneParameter, value); }
	    }

	}

}
