/*
 * Wraps an ICommand as a bindable view model that adds a name, icon, description, parameter,
 * visibility, default/cancel/checked flags, a command target and a list of child commands. Name,
 * Icon and Description have no local value by default, and then they read through to whatever the
 * model offers. The static constructor marks those three as dependent on Model. Parameter can come
 * from a stored value or from ParameterGetter, and UseDefaultParameter only reports true while no
 * parameter is available.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace AlviVik.XAMLUtilities
{
    public class CommandView : ViewModelBase<ICommand>, INamedObject, IHasIcon
    {

        /// <summary>
        /// Local override for Name; null means "use the model's name", and an empty string means
        /// "show no name".
        /// </summary>
        private string name;

        public string Name
        {
            get
            {
                // The model fallback only applies while nothing was set locally. An INamedObject
                // model wins over a RoutedCommand's own Name.
                if (name == null)
                {
                    var namedObject = Model as INamedObject;
                    if (namedObject != null)
                        return namedObject.Name;

                    var rc = Model as RoutedCommand;
                    if (rc != null)
                        return rc.Name;
                }

                // Setting Name to "" blocks the model fallback, because name is no longer null,
                // and still reads back as null. Setting it to null brings the fallback back.
                return name == string.Empty ? null : name;
            }
            set { UpdatePropertyValue(ref name, value); }
        }

        private object icon;

        public object Icon
        {
            get
            {
                // Setting Icon to null restores the model's icon, if the model implements
                // IHasIcon.
                if (icon == null)
                {
                    var hasIcon = Model as IHasIcon;
                    if (hasIcon != null)
                        return hasIcon.Icon;
                }

                return icon;
            }
            set { UpdatePropertyValue(ref icon, value); }
        }

        private object description;

        public object Description
        {
            get
            {
                // The text of a RoutedUICommand is checked before an INamedCommand description, so
                // a model that is both shows its Text.
                if (description == null)
                {
                    var uic = Model as RoutedUICommand;
                    if (uic != null)
                        return uic.Text;

                    var nc = Model as INamedCommand;
                    if (nc != null)
                        return nc.Description;
                }

                return description; 
            }
            set { UpdatePropertyValue(ref description, value); }
        }

        private bool useDefaultParameter;

        public bool UseDefaultParameter
        {
            // True only when the flag is set and Parameter, including any getter result, is null.
            // For example, with the flag on and ParameterGetter returning 5, this reads false.
            get { return useDefaultParameter && Parameter == null; }
            set { UpdatePropertyValue(ref useDefaultParameter, value); }
        }

        private bool useOwnerStateParameter;

        public bool UseOwnerStateParameter
        {
            get { return useOwnerStateParameter; }
            set { UpdatePropertyValue(ref useOwnerStateParameter, value); }
        }

        private object parameter;

        /// <summary>
        /// UseDefaultParameter reads this property, so it is named here as depending on it.
        /// </summary>
        [DependentProperty("UseDefaultParameter")]
        public object Parameter
        {
            get 
            {
                // The getter is invoked on every read while no parameter is stored; its result is
                // not cached in the field.
                if (parameter == null && ParameterGetter != null)
                    return ParameterGetter.Invoke();

                return parameter; 
            }
            set { UpdatePropertyValue(ref parameter, value); }
        }

        private Func<object> parameterGetter;

        [DependentProperty("Parameter")]
        public Func<object> ParameterGetter
        {
            get { return parameterGetter; }
            set { UpdatePropertyValue(ref parameterGetter, value); }
        }

        private Visibility visibility;

        public Visibility Visibility
        {
            get { return visibility; }
            set { UpdatePropertyValue(ref visibility, value); }
        }

        private bool isDefault;

        public bool IsDefault
        {
            get { return isDefault; }
            set { UpdatePropertyValue(ref isDefault, value); }
        }

        private bool isCancel;

        public bool IsCancel
        {
            get { return isCancel; }
            set { UpdatePropertyValue(ref isCancel, value); }
        }

        private bool _IsChecked;

        /// <summary>
        /// Static property data looked up by name; it handles reading and writing the backing field
        /// for IsChecked.
        /// </summary>
        public static PropertyUpdatePropertyData IsCheckedProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(CommandView), "IsChecked");

        public bool IsChecked
        {
            get { return IsCheckedProperty.GetPropertyValue(this, ref _IsChecked); }
            set { IsCheckedProperty.UpdatePropertyValue(this, ref _IsChecked, value); }
        }

        private IInputElement _CommandTarget;

        public static PropertyUpdatePropertyData CommandTargetProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(CommandView), "CommandTarget");

        public IInputElement CommandTarget
        {
            get { return CommandTargetProperty.GetPropertyValue(this, ref _CommandTarget); }
            set { CommandTargetProperty.UpdatePropertyValue(this, ref _CommandTarget, value); }
        }

        private ObservableList<CommandView> _SubCommands;

        public static PropertyUpdatePropertyData SubCommandsProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(CommandView), "SubCommands");

        /// <summary>
        /// The list holds nested CommandView entries, each with its own name, icon and parameter.
        /// </summary>
        [Lazy, OwnedList]
        public ObservableList<CommandView> SubCommands
        {
            get { return SubCommandsProperty.GetPropertyValue(this, ref _SubCommands); }
            set { SubCommandsProperty.UpdatePropertyValue(this, ref _SubCommands, value); }
        }

        public CommandView()
            : base()
        {
        }

        public CommandView(ICommand model)
            : base(model)
        {
        }

        static CommandView()
        {
            // Attaches DependentProperty entries for Name, Description and Icon to the Model
            // property's store, since their getters fall back to the model.
            ModelProperty.AddPropertyStores(typeof(CommandView), new DependentPropertyAttribute("Name"), new DependentPropertyAttribute("Description"), new DependentPropertyAttribute("Icon"));
        }
    }
}
