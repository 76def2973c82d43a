namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Sets the name of the value of the property, either to the given name or to the name of the property
	/// </summary>
	public class NameObjectAttribute : AttachToPropertyAttribute
	{
		public NameObjectAttribute(string name)
		{
			Name = name;
			Priority = PropertyStoragePriority.Initialization;
		}

		public NameObjectAttribute()
			: this(string.Empty)
		{

		}

		/// <summary>
		/// The name to give the value, if empty the property name is used
		/// </summary>
		public string Name { get; set; }

		protected override void Attach(object owner, IDataSource dataSource, object newValue)
		{
			// A null or empty Name falls back to the property name. Detach undoes nothing, so a
			// replaced value keeps its name.
			GeneralHelpers.SetName(newValue, string.IsNullOrEmpty(Name) ? DeclaringPropertyName : Name);
		}

		protected override void Detach(object owner, IDataSource dataSource, object oldValue)
		{

		}
	}
}
