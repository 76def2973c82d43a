/*
 * View model factory driven by two delegates: Creator builds a view model for models of
 * TModelType, and Test answers IsViewModel. Neither method uses the context argument.
 */
using System;

namespace AlviVik.XAMLUtilities
{
    public class DelegateViewModelFactory<TModelType> : ViewModelFactoryBase
    {

        private Func<TModelType, object> creator;

        public Func<TModelType, object> Creator
        {
            get { return creator; }
            set { UpdatePropertyValue(ref creator, value); }
        }

        private Func<object, bool> test;

        public Func<object, bool> Test
        {
            get { return test; }
            set { UpdatePropertyValue(ref test, value); }
        }

        public override object CreateViewModel(object model, IViewModelOwnershipContext context)
        {
            // A model that is not a TModelType, including null, yields null without calling
            // Creator.
            if (typeof(TModelType).IsInstanceOfType(model))
                return Creator((TModelType)model);

            return null;
        }

        public override bool IsViewModel(object model, IViewModelOwnershipContext context)
        {
            // Without a Test delegate, no object counts as a view model.
            if (Test != null)
                return Test(model);

            return false;
        }
    }
}
