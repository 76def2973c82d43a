/*
 * Plain holder that pairs any value with the object owning it.
 */
namespace AlviVik.XAMLUtilities
{
	public class OwnerWrapper
	{
		public object Owner {get;set;}
		public object Value {get;set;}
	}
}
