/*
 * Command with a reset icon that clears the IFilter passed as its parameter by calling its Clear
 * method.
 */
using System.ComponentModel;


namespace AlviVik.XAMLUtilities
{
	public class ClearFilterCommand : CommandBase<IFilter>
	{

		public ClearFilterCommand()
		{
			Icon = new IconView(StandardIconKeys.ResetIconKey);
			Description = "Clear Filter";
		}

		protected override void ExecuteOverride(IFilter parameter)
		{
			parameter.Clear();
		}


	}
}
