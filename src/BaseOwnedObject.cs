/*
 * Gives the generic owned-object base a non-generic form with object as its type argument.
 */
namespace AlviVik.XAMLUtilities
{
    public class BaseOwnedObject : BaseOwnedObject<object>
    {
    }
}
