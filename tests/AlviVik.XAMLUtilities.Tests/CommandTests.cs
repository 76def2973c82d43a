/*
 * Covers the command types. An edit command puts its item up as the host's current state and,
 * through its action command, saves or reverts and then puts the earlier state back. A transaction
 * command saves the owning application on each commit and ends only when asked. A typed delegate
 * command turns away parameters of the wrong type, and CanExecuteChanged handlers are held weakly.
 * Note, Campaign and NoteEditCommand are the smallest fixtures these commands need, and Act drives
 * every action command the same way.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using AlviVik.XAMLUtilities;
using Xunit;

namespace AlviVik.XAMLUtilities.Tests
{
    /// <summary>
    /// The smallest owned model with one tracked property: Text is read and written only through
    /// the statically registered TextProperty, never through the field directly.
    /// </summary>
    public class Note : BaseOwnedObject
    {
        public static PropertyUpdatePropertyData TextProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Note), "Text");
        private string _Text;
        public string Text { get { return TextProperty.GetPropertyValue(this, ref _Text); } set { TextProperty.UpdatePropertyValue(this, ref _Text, value); } }
    }

    /// <summary>
    /// An application view model that counts Save calls, so the tests can tell which commit reached
    /// the application and which revert did not.
    /// </summary>
    public class Campaign : BaseOwnedObject, IApplicationViewModel
    {
        public int Saves { get; private set; }

        public void Save() { Saves++; }

        public InfoView InfoView { get { return null; } }
    }

    /// <summary>
    /// A concrete EditingCommand with nothing added, so the tests can create one.
    /// </summary>
    public class NoteEditCommand : EditingCommand
    {
    }

    public class CommandTests
    {
        /// <summary>
        /// Save picks commit (true) or revert (false), and EndTransaction picks whether the edit
        /// closes; the tests use all three pairs true/true, false/false and false/true.
        /// </summary>
        private static void Act(INamedCommand action, bool save, bool end)
        {
            action.Execute(new TransactionParameter { Save = save, EndTransaction = end });
        }

        /// <summary>
        /// Traced: the first edit is saved and ended, so the state goes item then back to "list",
        /// commit runs and Saves becomes 1. The second edit reverts twice, first without ending
        /// (the item stays the state) and then with ending ("list" again), and Saves stays 1, so a
        /// revert never reaches Save while each revert still runs OnRevertChanges.
        /// </summary>
        [Fact]
        public void AnEditPutsUpItsStateAndSavesOrCancelsThroughItsActionCommand()
        {
            var campaign = new Campaign();
            // "list" is the state the edit has to restore once the transaction ends.
            var host = new BaseHaveState { Owner = campaign, CurrentState = "list" };
            var item = new ViewModelBase(new Note()) { Owner = host };
            var calls = new List<string>();
            var edit = new NoteEditCommand { Owner = item, Execute = p => calls.Add("edit"), OnCommitChanges = () => calls.Add("commit"), OnRevertChanges = () => calls.Add("revert") };

            ((ICommand)edit).Execute(item);
            Assert.Same(item, host.CurrentState);
            Assert.Same(item, edit.CurrentObject);
            Act(edit.ActionCommand, true, true);
            Assert.Equal("list", host.CurrentState);
            Assert.Null(edit.CurrentObject);
            Assert.Equal(1, campaign.Saves);

            ((ICommand)edit).Execute(item);
            Act(edit.ActionCommand, false, false);
            Assert.Same(item, host.CurrentState);
            Act(edit.ActionCommand, false, true);
            Assert.Equal("list", host.CurrentState);
            Assert.Equal(1, campaign.Saves);
            Assert.Equal(new[] { "edit", "commit", "edit", "revert", "revert" }, calls);
        }

        /// <summary>
        /// Both calls wrap the same item in an EditScope, yet Execute runs only once, and
        /// PreviousState keeps "list" instead of being overwritten by the item that is already
        /// being edited.
        /// </summary>
        [Fact]
        public void AModelAlreadyInAnEditStateIsNotEditedAgain()
        {
            var host = new BaseHaveState { CurrentState = "list" };
            var item = new ViewModelBase(new Note()) { Owner = host };
            var edits = 0;
            var edit = new NoteEditCommand { Owner = item, Execute = p => edits++ };

            ((ICommand)edit).Execute(new EditScope(item));
            ((ICommand)edit).Execute(new EditScope(item));

            Assert.Equal(1, edits);
            Assert.Equal("list", edit.PreviousState);
        }

        /// <summary>
        /// The item has no owner, so there is no host whose state could change; ending the
        /// transaction still runs OnRevertState and clears CurrentObject.
        /// </summary>
        [Fact]
        public void AnEditWithNoHostStillEndsItsTransaction()
        {
            var item = new ViewModelBase(new Note());
            var calls = new List<string>();
            var edit = new NoteEditCommand { Owner = item, Execute = p => calls.Add("edit"), OnRevertState = () => calls.Add("end") };

            ((ICommand)edit).Execute(item);
            Act(edit.ActionCommand, false, true);

            Assert.Null(edit.CurrentObject);
            Assert.Equal(new[] { "edit", "end" }, calls);
        }

        [Fact]
        public void ATransactionCommitsTheApplicationAndEndsOnlyWhenAsked()
        {
            var campaign = new Campaign();
            var calls = new List<string>();
            var command = new DelegateTransactionCommand<Note> { Owner = campaign, OnCommitChanges = () => calls.Add("commit"), OnRevertState = () => calls.Add("end") };
            // Set after the initializer because the lambda refers to command itself; it stores the
            // parameter the same way an edit command does.
            command.Execute = p => command.CurrentObject = p;
            var note = new Note();

            ((ICommand)command).Execute(note);
            // Save without ending commits and saves but keeps the note current; the second call
            // commits again (Saves 2) and only then ends, which runs OnRevertState after the
            // commit.
            Act(command.ActionCommand, true, false);
            Assert.Same(note, command.CurrentObject);
            Act(command.ActionCommand, true, true);

            Assert.Null(command.CurrentObject);
            Assert.Equal(2, campaign.Saves);
            Assert.Equal(new[] { "commit", "commit", "end" }, calls);
        }

        /// <summary>
        /// CanExecute needs a parameter of the type argument and a true predicate: 42 fails on
        /// type, while null passes for string. With no Execute the command refuses even a string;
        /// Execute alone is enough. For int a null fails, and for int? it reaches the predicate.
        /// </summary>
        [Fact]
        public void ADelegateCommandRunsOnlyForItsParameterType()
        {
            var done = new List<string>();
            ICommand command = new DelegateCommand<string> { CanExecute = p => p != "locked", Execute = done.Add };

            Assert.True(command.CanExecute("open"));
            Assert.False(command.CanExecute("locked"));
            Assert.False(command.CanExecute(42));
            Assert.True(command.CanExecute(null));
            command.Execute("open");
            Assert.Equal(new[] { "open" }, done);

            Assert.False(((ICommand)new DelegateCommand<string>()).CanExecute("open"));
            Assert.True(((ICommand)new DelegateCommand<string> { Execute = done.Add }).CanExecute("open"));

            ICommand count = new DelegateCommand<int> { CanExecute = p => true };
            Assert.True(count.CanExecute(3));
            Assert.False(count.CanExecute(null));
            Assert.True(((ICommand)new DelegateCommand<int?> { CanExecute = p => p == null }).CanExecute(null));
        }

        /// <summary>
        /// NoInlining keeps the lambda's delegate out of the caller's frame, so once this returns
        /// the command is the only thing that refers to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ListenWithoutKeepingTheHandler(CommandBase<string> command, List<object> calls)
        {
            command.CanExecuteChanged += (s, e) => calls.Add("dropped");
        }

        /// <summary>
        /// The handler added by the helper has been collected before the command fires, so only
        /// kept is called, with the command as sender. After kept is removed, firing adds nothing.
        /// </summary>
        [Fact]
        public void CanExecuteChangedReachesOnlyLiveSubscribedHandlers()
        {
            var command = new DelegateCommand<string>();
            var calls = new List<object>();
            EventHandler kept = (s, e) => calls.Add(s);
            command.CanExecuteChanged += kept;
            ListenWithoutKeepingTheHandler(command, calls);
            GC.Collect();
            GC.WaitForPendingFinalizers();

            command.FireCanExecuteChanged();
            Assert.Equal(new object[] { command }, calls);

            command.CanExecuteChanged -= kept;
            command.FireCanExecuteChanged();
            Assert.Single(calls);
            // Keeps kept reachable up to here; without it kept could be collected early too, and
            // the first assertion would no longer show that a live handler is called.
            GC.KeepAlive(kept);
        }

        /// <summary>
        /// The first handler forces a collection while the event is firing, so the weak handler
        /// added second is already gone when its turn comes and is passed over rather than called.
        /// </summary>
        [Fact]
        public void AHandlerCollectedWhileCanExecuteChangedFiresIsPassedOver()
        {
            var command = new DelegateCommand<string>();
            var calls = new List<object>();
            EventHandler collecting = (s, e) => { calls.Add(s); GC.Collect(); GC.WaitForPendingFinalizers(); };
            command.CanExecuteChanged += collecting;
            ListenWithoutKeepingTheHandler(command, calls);

            command.FireCanExecuteChanged();
            Assert.Equal(new object[] { command }, calls);
            GC.KeepAlive(collecting);
        }

        /// <summary>
        /// Without CloneParameter the same Note reaches Execute. With it, a different Note arrives
        /// that still holds the text "Dragon".
        /// </summary>
        [Fact]
        public void ACommandCanRunOnACopyOfItsParameter()
        {
            Note received = null;
            var command = new DelegateCommand<Note> { Execute = p => received = p };
            var note = new Note { Text = "Dragon" };

            ((ICommand)command).Execute(note);
            Assert.Same(note, received);

            command.CloneParameter = true;
            ((ICommand)command).Execute(note);
            Assert.NotSame(note, received);
            Assert.Equal("Dragon", received.Text);
        }

        /// <summary>
        /// The host's ChangeStateCommand is owned by the host and named after the property. It
        /// takes a string or a StateBase as the parameter and makes it the host's CurrentState.
        /// </summary>
        [Fact]
        public void ChangeStateCommandShowsTheGivenStateOnItsHost()
        {
            var host = new BaseHaveState();
            var command = (ChangeStateCommand)host.ChangeStateCommand;
            var state = new StateBase();
            Assert.Same(host, command.Owner);
            Assert.Equal("ChangeStateCommand", command.Name);

            ((ICommand)command).Execute("details");
            Assert.Equal("details", host.CurrentState);
            ((ICommand)command).Execute(state);
            Assert.Same(state, host.CurrentState);
        }
    }
}
