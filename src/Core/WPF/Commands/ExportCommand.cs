/*
 * Exports an object through its IExportable interface to a file chosen in a Windows Forms save
 * dialog. A wrapper view model parameter is first unwrapped to its model. The command is enabled
 * only for stored models that are not official. When it runs, the export target falls back from
 * the parameter to the current state of the nearest IHaveState owner, then to the nearest
 * IExportable owner.
 */
namespace AlviVik.XAMLUtilities
{
	using System;
    using System.Text.RegularExpressions;

	/// <summary>
	/// This is a base class to create commands to export an object to an external file.
	/// </summary>
	public class ExportCommand : CommandBase<object>
	{
		/// <summary>
		/// String to display in the file dialog to describe the file type.
		/// </summary>
		public string FileDescription { get; set; }

		public ExportCommand(string desc)
		{
			FileDescription = desc;
      Icon = new IconView(StandardIconKeys.ExportIconKey);
			Description = "Export XML";
		}

		/// <summary>
		/// Enablement looks only at IStoredModelObject; whether an IExportable can be found is
		/// decided at execution, and if none is found nothing happens.
		/// </summary>
		protected override bool CanExecuteOverride(object parameter) {
            IWrapperViewModel wrapper = parameter as IWrapperViewModel;
            if (wrapper != null)
            {
                parameter = wrapper.Model;
            }

            IStoredModelObject model = parameter as IStoredModelObject;
            return model != null 
				&& !model.IsOfficial;
		}

        private static string InvalidCharacters = @"?:\\/*" + "\"" + "<>|";

		protected override void ExecuteOverride(object parameter)
		{
			IWrapperViewModel wrapper = parameter as IWrapperViewModel;
			if (wrapper != null)
				parameter = wrapper.Model;
			IExportable exportable = parameter as IExportable;
			if (exportable == null)
			{
				IHaveState stateOwner = this.GetOwner<IHaveState>();
				if (stateOwner != null)
				{
					exportable = stateOwner.CurrentState as IExportable;
				}
			}

			if (exportable == null)
			{
				// Check for an existing root.
				exportable = this.GetOwner<IExportable>();
			}

			if (exportable != null)
			{
				// Export to file...
				System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
				saveFileDialog.RestoreDirectory = true;
				// Each listed character becomes an underscore, then the name is cut to at most 200
				// characters before the extension is added; for example, a default name of a/b
				// with extension .xml becomes a_b.xml.
				string filename = Regex.Replace(exportable.DefaultFilename, string.Format("[{0}]", InvalidCharacters), "_");
				saveFileDialog.FileName = filename.Substring(0, Math.Min(200, filename.Length)) + exportable.DefaultExtension;
				saveFileDialog.DefaultExt = exportable.DefaultExtension;
				saveFileDialog.Filter = FileDescription + "|*" + exportable.DefaultExtension;
				saveFileDialog.AddExtension = true;
				saveFileDialog.ValidateNames = true;

				// The export runs only when the user confirms the dialog.
				if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					exportable.Export(saveFileDialog.FileName);
				}
			}
		}
	}

}
