/*
 * Adapts the untyped ITextSerializer.Serialize to a typed abstract overload; the explicit
 * implementation casts the DependencyObject to TObjectType, so passing another type throws
 * InvalidCastException.
 */
using System.Windows;

namespace AlviVik.XAMLUtilities
{
  public abstract class BaseTextSerializer<TObjectType> : ITextSerializer
    where TObjectType : DependencyObject
  {
    public abstract void Serialize(TObjectType obj, TextSerializerContext context);

    void ITextSerializer.Serialize(DependencyObject obj, TextSerializerContext context)
    {
      Serialize((TObjectType)obj, context);
    }

    protected BaseTextSerializer()
    {
    }
  }
}
