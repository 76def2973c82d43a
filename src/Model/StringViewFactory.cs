/*
 * Factory that wraps strings in StringView objects carrying the factory's text alignment, which is
 * left by default.
 */
namespace AlviVik.XAMLUtilities
{
    public class StringViewFactory : ViewModelFactoryBase<string>
    {
        public StringViewFactory()
        {
            Alignment = System.Windows.TextAlignment.Left;
        }

        public System.Windows.TextAlignment Alignment { get; set; }

        /// <summary>
        /// Copies the current Alignment into each new view, so changing the factory later leaves
        /// views already created unchanged.
        /// </summary>
        protected override object CreateViewModel(IViewModelOwnershipContext context, string model)
        {
            return new StringView(model)
            {
                Alignment = Alignment
            };
        }

        /// <summary>
        /// An object counts as a view model only when it is a StringView with the same alignment; a
        /// StringView with any other alignment, or any other type, returns false.
        /// </summary>
        public override bool IsViewModel(object model, IViewModelOwnershipContext context)
        {
            var view = model as StringView;
            if(view == null || view.Alignment != Alignment)
                return false;

            return true;
        }
    }
}
