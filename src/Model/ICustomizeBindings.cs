/*
 * Contract for choosing a binding for a property path, given the binding built before it.
 */
using System.Windows.Data;
using System.Xml.Serialization;

namespace AlviVik.XAMLUtilities
{
    public interface ICustomizeBindings
    {
        BindingBase GetBinding(string path, BindingBase lastBinding);
    }
}
