using System.Windows;
using System.Xml.Serialization;

namespace AlviVik.XAMLUtilities
{
    /// <summary>
    /// A simple parameter that can be passed to transaction commands. End Transaction determines if the 
    /// transaction will be finished.
    /// </summary>
    public class TransactionParameter
    {
        public bool EndTransaction { get; set; }
        public bool ShowPrompt { get; set; }
        public bool Save { get; set; }
        public TransactionParameter() { }
    }

    /// <summary>
    /// Fixes the second type argument to object; the parameter type must be a reference type.
    /// </summary>
    public abstract class TransactionCommand<TParameterType>:TransactionCommand<TParameterType,object> where TParameterType:class
    {
        protected TransactionCommand() : base() { }
    }
}
