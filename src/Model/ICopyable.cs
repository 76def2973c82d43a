/*
 * Contract with a single Copy method that takes another object, untyped.
 */
namespace AlviVik.XAMLUtilities
{
    public interface ICopyable
    {
        void Copy(object other);
    }
}
