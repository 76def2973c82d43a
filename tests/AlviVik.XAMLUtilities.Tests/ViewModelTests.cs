/*
 * Checks how view models are made, owned and identified. A BaseHaveState host gets a factory that
 * wraps a Note model, takes ownership of the resulting view model and shows it as CurrentState.
 * Other tests cover lazy model creation, falling back to Name for a view ID, and how the
 * type-based and delegate-based factories decide what counts as a view model. The last test checks
 * that a GroupEditView becomes the owner of each field added to its ItemFields.
 */
using System.Collections.Generic;
using AlviVik.XAMLUtilities;
using Xunit;

namespace AlviVik.XAMLUtilities.Tests
{
    public class ViewModelTests
    {
        [Fact]
        public void AHostShowsTheViewModelItsFactoryMakesForAModel()
        {
            var host = new BaseHaveState { ViewModelFactory = new ViewModelTypeFactory<ViewModelBase<Note>>() };
            var changes = new List<string>();
            host.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            var note = new Note { Text = "Goblin" };

            var factory = host.GetFactory();
            var viewModel = (ViewModelBase<Note>)factory.CreateViewModel(note, host);
            // Ownership is assigned separately from creation, and Owner is expected to point at
            // the host afterwards.
            host.AssignOwnership(viewModel);
            host.CurrentState = viewModel;

            Assert.Same(note, viewModel.Model);
            Assert.Same(host, viewModel.Owner);
            Assert.Same(viewModel, host.CurrentState);
            // Only the CurrentState assignment raises PropertyChanged; creating the view model and
            // assigning ownership raise nothing.
            Assert.Equal(new[] { "CurrentState" }, changes);
        }

        [Fact]
        public void AViewModelCreatesItsModelWhenFirstAskedFor()
        {
            var created = 0;
            // The counter shows that the creator is not called on construction, and is called
            // exactly once, on the first read of Model.
            var viewModel = new ViewModelBase<Note> { ModelCreator = () => { created++; return new Note(); } };
            Assert.Equal(0, created);

            var model = viewModel.Model;

            Assert.NotNull(model);
            Assert.Same(model, viewModel.Model);
            Assert.Equal(1, created);
            // Without a ModelCreator, and without a model passed in, Model stays null.
            Assert.Null(new ViewModelBase<Note>().Model);
        }

        [Fact]
        public void AViewIDFallsBackToTheNameOfANamedViewModel()
        {
            var view = new TemplateViewBase { Name = "Notes" };
            Assert.Equal("Notes", view.ViewID);
            // An explicit ViewID takes the place of the Name fallback.
            view.ViewID = "notes-grid";
            Assert.Equal("notes-grid", view.ViewID);
            Assert.Null(new ViewModelBase().ViewID);
        }

        [Fact]
        public void FactoriesTellViewModelsFromModelsAndWrapOnlyTheirOwnModels()
        {
            var note = new Note();
            var wrapper = new ViewModelBase<Note>(note);
            var byType = new ViewModelTypeFactory<ViewModelBase<Note>>();
            Assert.True(byType.IsViewModel(wrapper, null));
            Assert.False(byType.IsViewModel(note, null));
            // A value that is already a view model is returned as it is, not wrapped again.
            Assert.Same(wrapper, byType.CreateViewModel(wrapper, null));

            var byDelegate = new DelegateViewModelFactory<Note> { Creator = n => new ViewModelBase<Note>(n) };
            Assert.Same(note, ((ViewModelBase<Note>)byDelegate.CreateViewModel(note, null)).Model);
            // Something that is not a Note gets null rather than a wrapper.
            Assert.Null(byDelegate.CreateViewModel("not a note", null));
            Assert.False(byDelegate.IsViewModel(wrapper, null));
            // Without a Test predicate, IsViewModel returns false even for a wrapper; setting one
            // lets the predicate decide.
            byDelegate.Test = m => m is ViewModelBase<Note>;
            Assert.True(byDelegate.IsViewModel(wrapper, null));
        }

        [Fact]
        public void AnEditableViewModelOwnsTheComponentsItHandsOut()
        {
            var field = new ViewModelBase<string>("Title");
            var editor = new GroupEditView(new Note());
            ((ObservableList<object>)editor.ItemFields).Add(field);

            Assert.Equal(new object[] { field }, editor.EditableComponents);
            Assert.Same(editor, field.Owner);
        }
    }
}
