/*
 * Contract for change-notifying objects that can reset themselves and supply text describing and
 * confirming the reset.
 */
using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
    public interface ICanReset : INotifyPropertyChanged
    {
        void Reset();

        bool SameAfterReset { get; }

        string ResetDescription { get; }

        string ResetConfirmationString { get; }
    }
}
