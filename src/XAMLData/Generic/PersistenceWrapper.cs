/*
 * Data contract that carries an array of arbitrary objects for serialization.
 */
using System.Runtime.Serialization;

namespace AlviVik.XAMLUtilities
{
	[DataContract]
	public class PersistenceWrapper
	{
		[Serialize]
		public object[] Elements;
	}
}
