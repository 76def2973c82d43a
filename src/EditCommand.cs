namespace AlviVik.XAMLUtilities
{
    using System.Windows;

    /// <summary>
    /// Represents a Command fora Content editor.
    /// </summary>
    public class EditCommand : EditingCommand
    {
        /// <summary>
        /// ResourceKey for the icon in this command.
        /// </summary>
        public static ResourceKey EditIconKey = new ComponentResourceKey(typeof(EditCommand), 0);

        /// <summary>
        /// Constructor
        /// </summary>
        public EditCommand()
        {
            this.Name = "Edit This"; // Not used, really because we'll replace the button later.
            this.Description = "Edit this content";
            this.Icon = new IconView(EditIconKey);
        }

        /// <summary>
        /// This method gets called to save the web's current state to the saved state once the transaction is complete.
        /// </summary>
        public override void CommitChanges()
        {
            // Copy the edited properties back to the original.
            ICopyable copyable = this.Backup as ICopyable;
            if (copyable != null)
            {
                // This only runs when the backup is ICopyable; otherwise the commit goes straight
                // to the base.
                copyable.Copy(this.CurrentObject.Model);
            }
            base.CommitChanges();
        }

        /// <summary>
        /// This method gets called to revert the model back to the state at the beginning of the transaction.
        /// </summary>
        public override void RevertChanges()
        {
            // Overwrite the edited content with the backup.
            ICopyable model = this.CurrentObject.Model as ICopyable;
            if (model != null)
            {
                // An in-place copy keeps the same model instance for anything holding it. The
                // fallback swaps in the backup object itself.
                model.Copy(this.Backup);
            }
            else
            {
                // Big hammer: just replace the model.
                this.CurrentObject.Model = this.Backup;
            }

            base.RevertChanges();
        }

        protected override void EnterEditState(IWrapperViewModel parameter)
        {
            // Once we enter the popup state,
            // Save off the current object's state in case we need to revert.
            base.EnterEditState(parameter);

            // By copying the backup here instead of on commit, we should ensure that the model
            // has actually been saved before committing.
            this.Backup = ListHelpers.Clone(parameter.Model);
        }

        /// <summary>
        /// Backing field for <see cref="Backup"/>.
        /// </summary>
        private object backup;
        /// <summary>
        /// This is a backup of the original states of the edited objects.
        /// </summary>
        public object Backup
        {
            get { return this.backup; }
            set { this.UpdatePropertyValue("Backup", ref this.backup, value); }
        }

        /// <summary>
        /// Determines if the command can be executed.
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        /// <returns>Whether or not the command can be executed.</returns>
        protected override bool CanExecuteOverride(IWrapperViewModel parameter)
        {
            // Can\'t edit a null object
            if (parameter == null) return false;

            // Can't edit something already being edited
            if (this.AlreadyInEditMode(parameter)) return false;

            // Can't edit something not saved or official
            IStoredModelObject model = parameter.Model as IStoredModelObject;

            // With CreateCopy set, any stored model is editable. Without it, only models whose
            // IsOfficial is false are editable.
            return model != null
                && (this.CreateCopy || model.IsOfficial == this.CreateCopy);
        }

        public override void RevertState()
        {
            // The backup is dropped when the edit ends, so the next edit starts from a fresh
            // clone.
            this.Backup = null;
            base.RevertState();
        }
    }
}
