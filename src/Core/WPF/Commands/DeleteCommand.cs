namespace AlviVik.XAMLUtilities
{
	using System.Windows;

    /// <summary>
    /// A DeleteCommand removes the selected item from a list.
    /// </summary>
    public class DeleteCommand : CommandBase<IWrapperViewModel, object>
    {
        /// <summary>
        /// ResourceKey for the icon in this command.
        /// </summary>
        public static ResourceKey DeleteIconKey = new ComponentResourceKey(typeof(DeleteCommand), 0);

        /// <summary>
        /// Constructor
        /// </summary>
        public DeleteCommand()
            : base()
        {
            this.Description = "Delete";
            this.Icon = new IconView(DeleteIconKey);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DeleteCommand(System.Collections.IList list)
            : this()
        {
            this.List = list;
        }

        /// <summary>
        /// Backing field on <see cref="List"/>.
        /// </summary>
        private System.Collections.IList list;
        /// <summary>
        /// The list to remove from.
        /// </summary>
        public System.Collections.IList List
        {
            get
            {
                return this.list;
            }

            set
            {
                this.UpdatePropertyValue("List", ref this.list, value);
            }
        }

        /// <summary>
        /// Backing field for <see cref="RespectOfficialItems"/>.
        /// </summary>
        private bool respectOfficialItems = true;

        /// <summary>
        /// Whether or not we follow the <see cref="IStoredModelObject.IsOfficial"/> flag on the model.
        /// If true, we will not allow you to delete official items.
        /// </summary>
        public bool RespectOfficialItems
        {
            get { return this.respectOfficialItems; }
            set { this.UpdatePropertyValue("RespectOfficialItems", ref this.respectOfficialItems, value); }
        }

        /// <summary>
        /// Backing field for <see cref="Save"/>.
        /// </summary>
        private bool save;
        /// <summary>
        /// Whether or not the list should be saved after a delete.
        /// </summary>
        public bool Save
        {
            get { return this.save; }
            set { this.UpdatePropertyValue("Save", ref this.save, value); }
        }

        /// <summary>
        /// Backing field for <see cref="Prompt"/>.
        /// </summary>
        private bool prompt;

        /// <summary>
        /// Whether or not to prompt about the delete.
        /// </summary>
        public bool Prompt
        {
            get { return this.prompt; }
            set { this.UpdatePropertyValue("Prompt", ref this.prompt, value); }
        }


        /// <summary>
        /// Called by CanExecute.
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        /// <returns>true if this command can be executed, false if it cannot.</returns>
        protected override bool CanExecuteOverride(IWrapperViewModel parameter)
        {
            // Nothing selected means nothing to delete.
            if (parameter == null)
            {
                return false;
            }

            // Always disallow deleting if we're editing.
            IRootEditableViewModel editableViewModel = parameter as IRootEditableViewModel;
            // This check only applies when the parameter is itself a root editable view model;
            // other wrappers skip it.
            if (editableViewModel != null
                && editableViewModel.IsEditing)
            {
                return false;
            }

            // Official items are blocked only while RespectOfficialItems is true, which is the
            // default. Models that are not IStoredModelObject are never blocked here.
            IStoredModelObject storedmodelobject = parameter.Model as IStoredModelObject;
            if (storedmodelobject != null
                && this.RespectOfficialItems
                && storedmodelobject.IsOfficial)
            {
                return false;
            }

            // The base check runs only after every local veto has passed.
            return base.CanExecuteOverride(parameter);
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        protected override void ExecuteOverride(IWrapperViewModel parameter)
        {
            // With Prompt set, removal happens in the callback and only on an explicit accept. A
            // false or null answer leaves the item in place.
            if (this.Prompt)
            {
                string title = "Confirm Delete";
                string message = "If you continue, the selected item will be permanently deleted. This action can not be undone.";
                string accept = "Delete it anyway";
                string cancel = "Never mind";
                PromptPopupView.ShowPrompt(
                    title,
                    message,
                    accept,
                    cancel,
                    null,
                    (
                        b =>
                        {
                        if (b == true)
                        {
                            // Walk every IHaveState owner up the chain and clear any state still
                            // showing the item, including a state tracker's current state. The
                            // host's own state is cleared first, so the tracker check then sees
                            // null for that host.
                            for (IHaveState host = this.GetOwner<IHaveState>(); host != null; host = host.GetOwner<IHaveState>())
                            {
                                if (host.CurrentState == parameter)
                                {
                                    host.CurrentState = null;
                                }

                                IHaveStateTracker haveStateTracker = host.CurrentState as IHaveStateTracker;
                                if (haveStateTracker != null
                                    && haveStateTracker.StateTracker.CurrentState == parameter)
                                {
                                    haveStateTracker.StateTracker.CurrentState = null;
                                }
                            }

                            this.RemoveItem(parameter);
                        }
                    }));
            }
            else
            {
                // This is the same owner walk as the prompt path, run immediately.
                for (IHaveState host = this.GetOwner<IHaveState>(); host != null; host = host.GetOwner<IHaveState>())
                {
                    if (host.CurrentState == parameter)
                    {
                        host.CurrentState = null;
                    }

                    IHaveStateTracker haveStateTracker = host.CurrentState as IHaveStateTracker;
                    if (haveStateTracker != null 
                        && haveStateTracker.StateTracker.CurrentState == parameter)
                    {
                        haveStateTracker.StateTracker.CurrentState = null;
                    }
                }

                this.RemoveItem(parameter);
            }
        }

        /// <summary>
        /// Does the work of removing this item.
        /// </summary>
        /// <param name="parameter"></param>
        private void RemoveItem(IWrapperViewModel parameter)
        {
            // When Save is set, an IApplicationViewModel owner must exist, since its result is
            // used without a check.
            this.List.Remove(parameter);
            if (this.Save)
            {
                this.GetOwner<IApplicationViewModel>().Save();
            }
        }
    }
}
