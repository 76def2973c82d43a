/*
 * Shows a list of states as tabs. States holds the state objects, ChangeStateCommands turns them
 * into tab-button command views, and choosing one switches CurrentState, which is then pushed into
 * the wrapped model. When no model is given, CreateModel supplies a DefaultView.
 */
namespace AlviVik.XAMLUtilities
{
    public class TabbedStateView : BaseHaveState<IWrapperViewModel>
    {
        public TabbedStateView() {
        }

        public TabbedStateView(IWrapperViewModel model)
            : base(model) {
        }


        public override IWrapperViewModel CreateModel() {
            return new DefaultView();
        }

        private ObservableList<object> states;
        [OwnedList(Weak = true)]
        public ObservableList<object> States
        {
            get{
                // The list is created through the setter, not the field, so the change is raised
                // through UpdatePropertyValue.
                if(this.states == null)
                    this.States = new ObservableList<object>();
                return this.states;}
            set { this.UpdatePropertyValue<TabbedStateView, ObservableList<object>>("States", ref this.states, value);
            }
        }

        protected override void OnCurrentStateChanged() {
            // The wrapper's Model receives the new state before the base hook runs.
            this.Model.Model = this.CurrentState;
            base.OnCurrentStateChanged();
        }

        private ObservableList<CommandView> changeStateCommands;
        public ObservableList<CommandView> ChangeStateCommands
        {
            get{
                // Built once, on first read, with Transform over States, so reading it creates
                // States if needed. IState items reuse their own ChangeState view; other items get
                // a view bound to this host's ChangeStateCommand, with name and description from
                // GetName and GetDescription.
                if(this.changeStateCommands == null)
                    this.ChangeStateCommands = this.States.Transform(obj => {
                                                                         CommandView command;
                                                                         var state = obj as IState;
                                                                         if (state != null)
                                                                             command = state.ChangeState;
                                                                         else
                                                                         {
                                                                             object icon = null;
                                                                             if (obj is IHasIcon)
                                                                                 icon = (obj as IHasIcon).Icon;
                                                                             command = new CommandView(this.ChangeStateCommand) { Icon = icon, Parameter = obj, Name = obj.GetName(), Description = obj.GetDescription(), ViewID = "ChangeState", Owner = obj };
                                                                         }
                                                                         // Overwrites the ViewID from either branch,
                                                                         // including the ChangeState value set just above, so
                                                                         // every item carries the TabButton view ID.
                                                                         command.ViewID = "TabButton";
                                                                         return command;
                                                                     }, command => command.Parameter as INamedObject);
                return this.changeStateCommands;}
            set { this.UpdatePropertyValue<TabbedStateView, ObservableList<CommandView>>("ChangeStateCommands", ref this.changeStateCommands, value); }
        }
    }
}
