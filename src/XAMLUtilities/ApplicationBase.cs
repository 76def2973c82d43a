using System.Windows;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// An application whose style entries (<see cref="StyleEntry"/>) load their dictionaries from a templates directory
	/// </summary>
	public class ApplicationBase : Application
	{
		/// <summary>
		/// The directory the style entries' XAML files are in, relative to the application; null for the application's own directory
		/// </summary>
		public string TemplatesDirectory { get; set; }
	}
}
