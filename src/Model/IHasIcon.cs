/*
 * Contract for objects that carry a settable icon of any type.
 */
namespace AlviVik.XAMLUtilities
{
    public interface IHasIcon
    {
        object Icon { get; set; }
    }
}
