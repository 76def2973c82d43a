/*
 * Presents a ListViewModel reached through its model as an enumerable, state-holding view model.
 * List is resolved lazily and cleared whenever a new model is attached, so it is looked up again
 * against that model. CurrentState is copied in from the nearest IHaveState found from this
 * object, and copied back out when it changes here. ListView changes on the model are re-raised as
 * this object's own ListView notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using AlviVik.XAMLUtilities;
using System.Windows.Media.Animation;
using System.Windows;

namespace AlviVik.XAMLUtilities
{
    public class ListViewModelWrapper : BaseHaveState, IEnumerable<object> 
    {
        private ListViewModel _List;

        public static PropertyUpdatePropertyData ListProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModelWrapper), "List");
        /// <summary>
        /// Marked Lazy; CreateList looks it up among the models reachable from this wrapper.
        /// </summary>
        [NameObject, Lazy]
        public ListViewModel List
        {
            get { return ListProperty.GetPropertyValue(this, ref _List); }
            set { ListProperty.UpdatePropertyValue(this, ref _List, value); }
        }

        public ListViewModelWrapper()
            : base()
        {

        }

        /// <summary>
        /// Wraps the name and items in a new ListViewModel and uses it as the model.
        /// </summary>
        public ListViewModelWrapper(string name, IEnumerable list)
            : this(new ListViewModel(name, list))
        {

        }

        public ListViewModelWrapper(object model)
            : base(model)
        {

        }

        static ListViewModelWrapper()
        {
            // Attaches to Model a dependency for List and strong, non-weak listeners for its
            // CurrentState and ListView changes.
            ModelProperty.AddPropertyStores(typeof(ListViewModelWrapper), new DependentPropertyAttribute("List"), new ListenForPropertyChangedAttribute("CurrentState") { Weak = false }, new ListenForPropertyChangedAttribute("ListView") { Weak = false });
        }

        protected ListViewModel CreateList()
        {
            return ViewModel.FindModel<ListViewModel>(this, false);
        }


        protected void Model_CurrentStateChanged()
        {
            // Copies the state of the first IHaveState found into this wrapper; nothing changes if
            // none is found.
            var stateOwner = ViewModel.FindModel<IHaveState>(this, false);
            if (stateOwner != null)
                CurrentState = stateOwner.CurrentState;
        }

        protected void Model_ListViewChanged()
        {
            this.OnPropertyChanged("ListView");
        }

        protected override void OnCurrentStateChanged()
        {
            // Pushes this wrapper's new state back to that same IHaveState.
            var stateOwner = ViewModel.FindModel<IHaveState>(this, false);
            if (stateOwner != null)
                stateOwner.CurrentState = CurrentState;
        }

        protected override void AttachToModel()
        {
            base.AttachToModel();
            // Clears List after base attachment, so the next read resolves it against the new
            // model.
            List = null;
        }

        public IEnumerator<object> GetEnumerator()
        {
            if (List != null)
                return List.GetEnumerator();

            // Without a list, enumeration yields no items instead of failing.
            return Enumerable.Empty<object>().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
