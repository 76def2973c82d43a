/*
 * Wraps an IWrapperViewModel model and holds a replaceable transaction command, which is stored
 * through UpdatePropertyValue.
 */
namespace AlviVik.XAMLUtilities
{
	public class EditScope : ViewModelBase<IWrapperViewModel>, IEditState
	{
		public EditScope(IWrapperViewModel model) : base(model) { }

		public ITransactionCommand EditCommand
		{
			get { return editCommand; }
			set { this.UpdatePropertyValue(ref editCommand, value); }
		}

		ITransactionCommand editCommand;
	}
}
