/*
 * Links a grid RowDefinition or ColumnDefinition to a settings string. PositionDescription holds
 * the definition's Height or Width as text, converted with GridLengthConverter under the invariant
 * culture. Attaching a model picks Height for rows and Width for columns as SignificantProperty.
 * It then subscribes to that property through BindableValue and to DataContextChanged. Changes on
 * the definition are written into PositionDescription, and a new PositionDescription is parsed and
 * written onto the definition. Detaching removes both subscriptions.
 */
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace AlviVik.XAMLUtilities
{
    public class GridColumnView : ViewModelBase<DefinitionBase>, ISettingsObject
    {
        private string _SettingName;

        public static PropertyUpdatePropertyData SettingNameProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(GridColumnView), "SettingName");

        /// <summary>
        /// PositionDescription is named as depending on SettingName.
        /// </summary>
        [DependentProperty("PositionDescription")]
        public string SettingName
        {
            get { return SettingNameProperty.GetPropertyValue(this, ref _SettingName); }
            set { SettingNameProperty.UpdatePropertyValue(this, ref _SettingName, value); }
        }

        private DependencyProperty _SignificantProperty;

        public static PropertyUpdatePropertyData SignificantPropertyProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(GridColumnView), "SignificantProperty");

        public DependencyProperty SignificantProperty
        {
            get { return SignificantPropertyProperty.GetPropertyValue(this, ref _SignificantProperty); }
            set { SignificantPropertyProperty.UpdatePropertyValue(this, ref _SignificantProperty, value); }
        }

        //Act as a dependency property, using the BindableValue class
        public static readonly DependencyProperty BindableSignificantPropertyValueProperty =
            DependencyProperty.RegisterAttached("BindableSignificantPropertyValue",
                                                typeof(BindableValue),
                                                typeof(GridColumnView),
                                                new UIPropertyMetadata(null));
        /// <summary>
        /// Reads the BindableValue stored in the attached property on the given object; null when
        /// none was set.
        /// </summary>
        public static BindableValue GetBindableSignificantPropertyValue(DependencyObject obj)
        {
            return (BindableValue)obj.GetValue(BindableSignificantPropertyValueProperty);
        }
        public static void SetBindableSignificantPropertyValue(DependencyObject obj, BindableValue value)
        {
            obj.SetValue(BindableSignificantPropertyValueProperty, value);
        }

        private string _PositionDescription;

        public static PropertyUpdatePropertyData PositionDescriptionProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(GridColumnView), "PositionDescription");
        /// <summary>
        /// One converter per view, used in both directions, for example GridLength Auto becomes
        /// "Auto" and "2*" becomes two star units.
        /// </summary>
        private GridLengthConverter converter = new GridLengthConverter();

        [SettingProperty, CallOnChangedMethod, CallUpdateMethod]
        public string PositionDescription
        {
            get { return PositionDescriptionProperty.GetPropertyValue(this, ref _PositionDescription); }
            set { PositionDescriptionProperty.UpdatePropertyValue(this, ref _PositionDescription, value); }
        }

        protected void OnPositionDescriptionChanged()
        {
            // Without a model there is nothing to write the length to, so the description is kept
            // as text only.
            if (Model != null)
            {
                // A description that cannot be parsed leaves this default, which is zero-valued
                // Auto, so invalid text sets the row or column to Auto.
                GridLength gl = new GridLength();
                try
                {
                    gl = (GridLength)converter.ConvertFrom(null, CultureInfo.InvariantCulture, PositionDescription);
                }
                catch { }

                // Writes to whichever of Height or Width was chosen when the model was attached.
                Model.SetValue(this.SignificantProperty, gl);
            }
        }

        protected void UpdatePositionDescription()
        {
            // Assigns the current value to itself so it passes through the property's update path
            // again.
            PositionDescription = PositionDescription;
        }

        protected override void AttachToModel()
        {
            base.AttachToModel();

            // Any model that is not a RowDefinition is treated as a ColumnDefinition and tracked
            // through Width.
            var row = Model as RowDefinition;
            if (row != null)
                AttachPosition(row, RowDefinition.HeightProperty);
            else
                AttachPosition(Model as ColumnDefinition, ColumnDefinition.WidthProperty);
        }

        protected override void DetachFromModel(DefinitionBase oldValue)
        {
            base.DetachFromModel(oldValue);
            // Unsubscribes using the same property and handler that attaching used, before a new
            // attach replaces SignificantProperty.
            BindableValue.EnableBoundPropertyChanged(oldValue, false, this.SignificantProperty, null, ValueChanged);
            oldValue.DataContextChanged -= Definition_DataContextChanged;
        }

        private void AttachPosition(DefinitionBase definition, DependencyProperty property)
        {
            // SignificantProperty must be set before refreshing and subscribing, since the change
            // handlers read it.
            SignificantProperty = property;
            RefreshPosition();
            BindableValue.EnableBoundPropertyChanged(definition, true, property, null, ValueChanged);
            definition.DataContextChanged += Definition_DataContextChanged;
        }

        private void RefreshPosition()
        {
            // Clears the cached text so the next read goes through the property data again; if
            // that read yields text, the property is invalidated.
            _PositionDescription = null;
            if (!string.IsNullOrEmpty(PositionDescription))
                PositionDescriptionProperty.InvalidateProperty(this);
        }

        void Definition_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a new, non-null DataContext triggers a refresh; losing the data context does
            // not.
            if (e.NewValue != null)
                RefreshPosition();
        }

        public void ValueChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Model != null)
            {
                // For example, a column Width of 2 star becomes "2*", and 100 pixels becomes
                // "100".
                PositionDescription = converter.ConvertToString(null, CultureInfo.InvariantCulture, (GridLength)Model.GetValue(SignificantProperty));
            }
        }
    }
}
