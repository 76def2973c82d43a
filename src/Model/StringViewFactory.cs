namespace AlviVik.XAMLUtilities
{
    public class StringViewFactory : ViewModelFactoryBase<string>
    {
        public StringViewFactory()
        {
            Alignment = System.Windows.TextAlignment.Left;
        }

        public System.Windows.TextAlignment Alignment { get; set; }

        protected override object CreateViewModel(IViewModelOwnershipContext context, string model)
        {
            var retVal = new StringView(model)
            {
                Alignment = Alignment
            };

            return retVal;
        }

        public override bool IsViewModel(object model, IViewModelOwnershipContext context)
        {
            var self = model as StringView;
            if(self == null || self.Alignment != Alignment)
                return false;

            return true;
        }
    }
}
