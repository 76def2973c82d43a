namespace AlviVik.XAMLUtilities
{
    using System.Windows;

    /// <summary>
    /// An AddCommand creates a new item in a list and edits it.
    /// </summary>
    public class AddCommand : EditingCommand
    {
        /// <summary>
        /// ResourceKey for the icon in this command.
        /// </summary>
        public static ResourceKey AddIconKey = new ComponentResourceKey(typeof(AddCommand), 0);

        /// <summary>
        /// ResourceKey for the "new" icon.
        /// </summary>
        public static ResourceKey NewIconKey = new ComponentResourceKey(typeof(AddCommand), 1);

        /// <summary>
        /// Constructor
        /// </summary>
        public AddCommand()
        {
            this.Description = "Create New";
            this.Icon = new IconView(AddIconKey);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AddCommand(System.Collections.IList list)
            : this()
        {
            this.List = list;
        }

        /// <summary>
        /// Backing field for <see cref="List"/>.
        /// </summary>
        private System.Collections.IList list;
        /// <summary>
        /// The list to add to.
        /// </summary>
        public System.Collections.IList List
        {
            get { return this.list; }
            set { this.UpdatePropertyValue("List", ref this.list, value); }
        }

        /// <summary>
        /// Backing field for <see cref="Committed"/>.
        /// </summary>
        private bool committed;
        /// <summary>
        /// Whether or not the new item has been committed.
        /// </summary>
        public bool Committed
        {
            get { return this.committed; }
            set { this.UpdatePropertyValue("Committed", ref this.committed, value); }
        }

        /// <summary>
        /// Creates the new item and starts editing it.
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        protected override void ExecuteOverride(IWrapperViewModel parameter)
        {
            // A wrapper with a null Model means nothing usable was created, so editing is
            // abandoned. A result that is not a wrapper becomes null and still goes on to the
            // base.
            IWrapperViewModel newItem = ListHelpers.CreateNewObject(this.List, parameter) as IWrapperViewModel;
            if (newItem != null && newItem.Model == null)
            {
                return;
            }

            base.ExecuteOverride(newItem);
        }

        /// <summary>
        /// Marks the new item as committed.
        /// </summary>
        public override void CommitChanges()
        {
            // This is set before the base commit, so a later RevertChanges leaves the new item in
            // the list.
            this.Committed = true;
            base.CommitChanges();
        }

        /// <summary>
        /// Removes the new item again unless it was committed.
        /// </summary>
        public override void RevertChanges()
        {
            // An uncommitted new item is taken back out of the list, which undoes the Add made in
            // EnterEditState.
            if (!this.Committed)
            {
                this.List.Remove(this.CurrentObject);
            }

            base.RevertChanges();
        }

        /// <summary>
        /// Adds the new item to the list before editing it.
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        protected override void EnterEditState(IWrapperViewModel parameter)
        {
            // Reset for every new item, so a commit from an earlier run does not protect this item
            // from removal on revert. The item is added before the base call, so it is already in
            // the list while it is edited.
            this.Committed = false;
            this.List.Add(parameter);
            base.EnterEditState(parameter);
        }
    }
}
