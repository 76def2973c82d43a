/*
 * Lets the user pick one or more files in a Windows Forms open dialog filtered to Extension and
 * passes all chosen names to a view model's AcceptFileDrop. Without a parameter, the nearest
 * IViewModel owner is used; with neither, nothing happens.
 */
namespace AlviVik.XAMLUtilities
{
	using System;

	public class ImportCommand : CommandBase<IViewModel>
	{
		public string Extension { get; set; }

		/// <summary>
		/// String to display in the file dialog to describe the file type.
		/// </summary>
		public string FileDescription { get; set; }

		public ImportCommand(string extension, string filedescription)
		{
			Extension = extension;
			FileDescription = filedescription;
      Icon = new IconView(StandardIconKeys.ImportIconKey);
			Description = "Import XML";
		}

		protected override void ExecuteOverride(IViewModel parameter)
		{
			if (parameter == null)
			{
				parameter = this.GetOwner<IViewModel>();
			}
			if (parameter != null)
			{
				// Import from files...
				System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
				openFileDialog.RestoreDirectory = true;
				openFileDialog.DefaultExt = Extension;
				openFileDialog.Filter = FileDescription + "|*" + Extension;
				openFileDialog.Multiselect = true;

				// Get the filename
				if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					parameter.AcceptFileDrop(openFileDialog.FileNames);
				}
			}
		}
	}

}
