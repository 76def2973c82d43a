/*
 * Contract that serializes a dependency object into a text serializer context.
 */
using System.Windows;

namespace AlviVik.XAMLUtilities
{
	public interface ITextSerializer
	{
		void Serialize( DependencyObject obj, TextSerializerContext context );
	}
}
