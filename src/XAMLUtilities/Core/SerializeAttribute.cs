using System;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Marks a property for serialization in the given modes
	/// </summary>
	public class SerializeAttribute : Attribute
	{
		public SerializeAttribute()
		{
			// Serialized in both header and body modes unless set otherwise.
			Modes = SerializationMode.HandleHeader | SerializationMode.HandleBody;
		}

		/// <summary>
		/// Returns true if the given mode is one of the modes of this attribute
		/// </summary>
		public bool IsModeActive(SerializationMode mode)
		{
			// True if any bit of mode is set in Modes, so HandleHeader | HandleBody matches when
			// either one is active.
			return (Modes & mode) != 0;
		}

		/// <summary>
		/// The modes this property is serialized in
		/// </summary>
		public SerializationMode Modes { get; set; }

		/// <summary>
		/// If true, the ShouldSerialize method is called
		/// </summary>
		public bool CallShouldSerialize { get; set; }

		/// <summary>
		/// The order of this property in serialization
		/// </summary>
		public int Order { get; set; }
	}
}
