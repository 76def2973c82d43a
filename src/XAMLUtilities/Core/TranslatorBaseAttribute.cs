namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Base class for property storages that translate the value before it is stored
	/// </summary>
	public abstract class TranslatorBaseAttribute : PropertyStorageAttribute
	{
		public TranslatorBaseAttribute()
		{
			// Every translator runs at High priority unless a subclass sets its own.
			Priority = PropertyStoragePriority.High;
		}
	}
}
