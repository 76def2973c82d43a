/*
 * Applies an IFilter's predicate to the collection view of a wrapped list view model.
 * RefreshFilter does nothing until the list's view exists, and a listener on ListViewInitialized
 * reruns it once the view appears. Filter_Changed also refreshes it. Name is passed through to the
 * list. SettingName is spread to the model and the filter with ".List" and ".Filter" suffixes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace AlviVik.XAMLUtilities
{
    public class FilterableList : ListViewModelWrapper, INamedObject, IHasIcon, ISettingsObject
    {
        private IFilter filter;

        [NameObject, OwnedObject, ListenForPropertyChanged(Weak = false)]
        public IFilter Filter
        {
            get { return filter; }
            set { UpdatePropertyValue(ref filter, value); }
        }

        public FilterableList()
            : base()
        {
        }

        /// <summary>
        /// Builds a ListViewModel from the name and list and uses it as the model.
        /// </summary>
        public FilterableList(string name, IObservableList list)
            : this(new ListViewModel(name, list))
        {
        }

        public FilterableList(IHaveState list)
            : base(list)
        {

        }
        public void RefreshFilter()
        {
            // Before the list view is created, nothing happens here.
            if (List.ListViewInitialized)
            {
                // With no filter, the predicate is null, which removes filtering from the view.
                var predicate = Filter == null ? null : Filter.GetFilter();
                // The predicate is assigned only when it is a different delegate. Refresh still
                // runs every time, so changes inside the same predicate get re-evaluated.
                if (List.ListView.Filter != predicate)
                    List.ListView.Filter = predicate;

                List.ListView.Refresh();
            }
        }

        static FilterableList()
        {
            // Listens on List for ListViewInitialized and calls List_ListViewInitializedChanged
            // when it changes, so a filter set early takes effect once the view exists.
            ListProperty.AddPropertyStores(typeof(FilterableList), new ListenForPropertyChangedAttribute("ListViewInitialized") { MethodName = "List_ListViewInitializedChanged" });
        }

        private void List_ListViewInitializedChanged()
        {
            RefreshFilter();
        }

        protected void Filter_Changed()
        {
            RefreshFilter();
        }

        private ICommand clearFilterCommand;
        public static PropertyUpdatePropertyData ClearFilterCommandProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(FilterableList), "ClearFilterCommand");

        [Lazy]
        public ICommand ClearFilterCommand
        {
            get { return ClearFilterCommandProperty.GetPropertyValue(this, ref clearFilterCommand); }
            set { UpdatePropertyValue(ref clearFilterCommand, value); }
        }

        protected ICommand CreateClearFilterCommand()
        {
            // Builds a command with the reset icon whose execution clears the current filter.
            return new DelegateCommand() { Icon = new IconView(StandardIconKeys.ResetIconKey), Execute = (a) => { Filter.Clear(); } };
        }

        public string Name
        {
            // Reading or setting Name goes through List, so List is resolved first.
            get { return List.Name; }
            set { List.Name = value; }
        }

        private object icon;

        public object Icon
        {
            get { return icon; }
            set { UpdatePropertyValue(ref icon, value); }
        }

        private string settingName;

        public string SettingName
        {
            get { return settingName; }
            set 
            {
                // For example, "Orders" gives the model "Orders.List" and the filter
                // "Orders.Filter". Only the model and filter present at this moment receive the
                // names.
                settingName = value;

                var settingsObject = Model as ISettingsObject;
                if (settingsObject != null)
                    settingsObject.SettingName = string.Format("{0}.List", value);

                settingsObject = Filter as ISettingsObject;
                if (settingsObject != null)
                    settingsObject.SettingName = string.Format("{0}.Filter", value);
            }
        }

    }
}
