/*
 * Copy command that passes its parameter, together with its Width and Formats settings, to
 * ObjectExport.PrepareDataObject. Both settings are stored through PropertyUpdatePropertyData
 * helpers, and Formats is marked Lazy.
 */
namespace AlviVik.XAMLUtilities
{
    using System;

    /// <summary>
    /// This represents a standard copy command.
    /// </summary>
    public class CopyCommand : CommandBase
    {
        /// <summary>
        /// Each property's getter and setter go through its static PropertyUpdatePropertyData,
        /// which receives the backing field by reference.
        /// </summary>
        public static PropertyUpdatePropertyData FormatsProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(CopyCommand), "Formats");
        private ObservableList<string> _Formats;
        [Lazy]
        public ObservableList<string> Formats
        {
            get { return FormatsProperty.GetPropertyValue(this, ref this._Formats); }
            set { FormatsProperty.UpdatePropertyValue(this, ref this._Formats, value); }
        }

        public static PropertyUpdatePropertyData WidthProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(CopyCommand), "Width");
        private double _Width;
        public double Width
        {
            get { return WidthProperty.GetPropertyValue(this, ref this._Width); }
            set { WidthProperty.UpdatePropertyValue(this, ref this._Width, value); }
        }

        protected override void ExecuteOverride(object parameter)
        {
            ObjectExport.PrepareDataObject(parameter, this.Width, this.Formats);
        }
    }
}
