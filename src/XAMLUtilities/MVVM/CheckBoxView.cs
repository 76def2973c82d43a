/*
 * Shows one named property of a model through a single CheckBoxEditField. CreateEditField builds
 * that field from the view's Model and PropertyName for the lazily created EditField.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace AlviVik.XAMLUtilities
{
    public class CheckBoxView : EditableViewModel
    {
        public static PropertyUpdatePropertyData PropertyNameProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(CheckBoxView), "PropertyName");
        public static PropertyUpdatePropertyData EditFieldProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(CheckBoxView), "EditField");

        /// <summary>
        /// The property name first becomes Name, and then the given name replaces it.
        /// </summary>
        public CheckBoxView(string name, INotifyPropertyChanged model, string propertyName) : this(model, propertyName) { Name = name; }

        public CheckBoxView(INotifyPropertyChanged model, string propertyName)
            : base(model)
        {
            PropertyName = propertyName;
            Name = propertyName;
            // Every check box view uses this same view id, whatever its name.
            ViewID = "BorderlessEdit";
        }

        public string PropertyName { get { return PropertyNameProperty.GetPropertyValue<string>(this, ref _PropertyName); } set { PropertyNameProperty.UpdatePropertyValue<string>(this, ref _PropertyName, value); } } private string _PropertyName;

        [OwnedObject]
        [Lazy]
        public CheckBoxEditField EditField { get { return EditFieldProperty.GetPropertyValue<CheckBoxEditField>(this, ref _EditField); } set { EditFieldProperty.UpdatePropertyValue<CheckBoxEditField>(this, ref _EditField, value); } } private CheckBoxEditField _EditField;

        /// <summary>
        /// Model and PropertyName are read once, when the field is built, so later changes to them
        /// do not reach an existing field.
        /// </summary>
        protected CheckBoxEditField CreateEditField()
        {
            return new CheckBoxEditField(Model, PropertyName);
        }

        protected override IEnumerable<object> CreateEditableComponents()
        {
            yield return EditField;
        }
    }
}
