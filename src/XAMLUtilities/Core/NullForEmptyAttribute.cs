namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Stores null instead of an empty string
	/// </summary>
	public class NullForEmptyAttribute : SubstituteDefaultValueAttribute
	{
		public NullForEmptyAttribute()
		{
			// An empty string set on the property is stored as default(T), which is null for
			// string.
			SentinelValue = string.Empty;
		}
	}
}
