namespace AlviVik.XAMLUtilities {
	using System.Windows.Input;

	/// <summary>
	/// Provides a base implementation of ICommand
	/// </summary>
	/// <typeparam name="TParameterType">
	/// The command's parameter type.
	/// </typeparam>
	public abstract class CommandBase<TParameterType> : CommandBase<TParameterType, object> {
		/// <summary>
		/// Initializes a new instance of the CommandBase class.
		/// </summary>
		protected CommandBase() : base() { }

    }
}
