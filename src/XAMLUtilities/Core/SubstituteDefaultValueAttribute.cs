namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Replaces the sentinel value with the default value of the property type when the property is set
	/// </summary>
	public class SubstituteDefaultValueAttribute : TranslatorBaseAttribute
	{
		/// <summary>
		/// The value that is replaced with the default value
		/// </summary>
		public object SentinelValue { get; set; }

		public override void UpdatePropertyValue<T>(object owner, IDataSource dataSource, T oldValue, ref T newValue)
		{
			// Uses object Equals, so the type must match too: a boxed int 0 does not equal 0L.
			if (Equals(newValue, SentinelValue))
			{
				newValue = default(T);
			}
		}
	}
}
