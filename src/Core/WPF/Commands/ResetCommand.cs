namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Represents a Reset command
	/// </summary>
	public class ResetCommand : CommandBase<object, ICanReset>
	{
		public static PropertyUpdatePropertyData ConfirmResetProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ResetCommand), "ConfirmReset");

		/// <summary>
		/// The listeners drive Owner_SameAfterResetChanged and Owner_ResetDescriptionChanged below,
		/// so the command follows those owner properties.
		/// </summary>
		static ResetCommand() 
		{
			// Call OwnerChanged functions on property change.
			OwnerProperty.AddPropertyStores(
				typeof(ResetCommand),
				new ListenForPropertyChangedAttribute("SameAfterReset") { Weak = true },
				new ListenForPropertyChangedAttribute("ResetDescription") { Weak = true });
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public ResetCommand()
		{
			Icon = new IconView(StandardIconKeys.ResetIconKey);
			Description = "Reset";
		}


		/// <summary>
		/// This function gets called when the ResetDescription property on the owner changes.
		/// </summary>
		protected void Owner_ResetDescriptionChanged()
		{
			// Description follows the owner, and it becomes null when there is no owner.
			if (Owner != null)
			{
				Description = Owner.ResetDescription;
			}
			else
			{
				Description = null;
			}
		}

		/// <summary>
		/// This function gets called when the SameAfterReset property on the owner changes.
		/// </summary>
		protected void Owner_SameAfterResetChanged()
		{
			FireCanExecuteChanged();
		}


		private bool _ConfirmReset = true;

		/// <summary>
		/// Set this to be false to restore without asking for confirmation. Defaults to true.
		/// </summary>
		public bool ConfirmReset
		{
			get { return ConfirmResetProperty.GetPropertyValue(this, ref this._ConfirmReset); }
			set { ConfirmResetProperty.UpdatePropertyValue(this, ref this._ConfirmReset, value); }
		}



		protected override void ExecuteOverride(object parameter)
		{
			if (Owner != null)
			{
				// This starts as true so the reset proceeds when no confirmation is asked. With
				// confirmation, No, Cancel or a closed prompt all skip the reset.
				bool? result = true;
				// If we have a DataObject related to this control, 
				// look to see if we should confirm the restore, 
				if (ConfirmReset)
				{
					// Call the prompt function.
					result = PromptPopupView.ShowPrompt("Confirm reset", Owner.ResetConfirmationString, "Yes", "No", "Cancel");
				}

				if(result == true)
				{
					Owner.Reset();
				}
			}
		}

		/// <summary>
		/// Sync state with an Owner
		/// </summary>
		protected override void AttachToOwner()
		{
			// A new owner may have a different SameAfterReset, so CanExecute is queried again
			// after attaching.
			base.AttachToOwner();
			// If this changed, calculate CanExecute again
			FireCanExecuteChanged();
		}
		/// <summary>
		/// Check to see if we are in a restorable state.
		/// </summary>
		/// <param name="parameter">Command parameter</param>
		/// <returns>Whether or not we can execute this command.</returns>
		protected override bool CanExecuteOverride(object parameter)
		{
			// With no owner the command stays enabled, but Execute then does nothing. With an
			// owner, it is enabled only when a reset would change something.
			return Owner == null || !Owner.SameAfterReset;
		}

	}
}
