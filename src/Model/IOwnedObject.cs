/*
 * Change-notifying object with a settable owner; ViewModel.CreateViewModel fills the owner in
 * while it is still null.
 */
using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
    public interface IOwnedObject : INotifyPropertyChanged
    {
        object Owner { get; set; }
    }
}
