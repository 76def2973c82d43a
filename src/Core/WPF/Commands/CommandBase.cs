namespace AlviVik.XAMLUtilities {
	using System.Diagnostics.CodeAnalysis;
	using System.Windows.Input;

	/// <summary>
	/// This provides a standard base implementation of ICommand.
	/// </summary>
	public abstract class CommandBase : CommandBase<object> {
		/// <summary>
		/// Initializes a new instance of the CommandBase class.
		/// </summary>
		protected CommandBase() : base() {}

	}
}
