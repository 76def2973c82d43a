/*
 * Change-notifying state with a header, a change-state command view, a loading flag, a preload
 * step and a close check that can set whether to save.
 */
using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
    public interface IState : INotifyPropertyChanged
    {
        string StateHeader { get; }
        CommandView ChangeState { get; }

        bool Loading { get; }

        void PreLoad();
        bool ConfirmClose(ref bool? save);
    }
}
