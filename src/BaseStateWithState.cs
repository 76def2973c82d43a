using System.Windows.Input;

namespace AlviVik.XAMLUtilities
{
    public class BaseStateWithState : StateBase, IHaveState
    {
        private object currentState;

        /// <summary>
        /// Every instance owns its own command; ChangeStateCommand later finds this object through
        /// GetOwner&lt;IHaveState&gt;() to set CurrentState.
        /// </summary>
        public BaseStateWithState() {
            this.ChangeStateCommand = new ChangeStateCommand();
        }

        [CallOnChangedMethod]
        public object CurrentState {
            get {
                // Any read while the value is null calls PopulateDefaultCurrentState again, so an
                // override that leaves it null runs on every read.
                if (this.currentState == null)
                    this.PopulateDefaultCurrentState();
                return this.currentState;
            }
            set { this.UpdatePropertyValue<BaseStateWithState, object>("CurrentState", ref this.currentState, value); }
        }

        /// <summary>
        /// Always true, so CoerceStateHost accepts this object as a host without walking up to an
        /// owner.
        /// </summary>
        public bool HostState { get { return true; } }

        public override bool ConfirmClose(ref bool? save) {
            // Inheriting classes can override this but remember to check the CurrentState first.

            // Keep in mind that this current method is useful even if the state doesn't need to ask, an inner object might need to.
            var state = this.CurrentState as IState;
            if (state != null)
                return state.ConfirmClose(ref save);
            else
                return base.ConfirmClose(ref save);
        }

        protected virtual void PopulateDefaultCurrentState() {
        }

        protected virtual void OnCurrentStateChanged() {
            if (this.CurrentState != null)
                InfoPopupView.ShowInfoPopup(this.CurrentState as IViewModel);
        }

        private ICommand changeStateCommand;
        [OwnedObject]
        public ICommand ChangeStateCommand{
            get { return this.changeStateCommand; }
            private set { this.UpdatePropertyValue<BaseStateWithState, ICommand>("ChangeStateCommand", ref this.changeStateCommand, value); }
        }
    }
}
