using System;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Declares the model root type a class belongs to
	/// </summary>
	public class ModelRootAttribute : Attribute
	{
		/// <summary>
		/// The type of the model root
		/// </summary>
		public Type ModelRootType { get; set; }

		/// <summary>
		/// The name of the list in the model root
		/// </summary>
		public string ListName { get; set; }

		/// <summary>
		/// Only the root type is required; ListName stays null unless set on the attribute.
		/// </summary>
		public ModelRootAttribute(Type modelRootType)
		{
			ModelRootType = modelRootType;
		}
	}
}
