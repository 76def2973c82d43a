/*
 * Factory that counts instances of a configured view-model type as view models and otherwise
 * constructs that type, passing the model as the single constructor argument. The generic subclass
 * fixes the type in its constructor.
 */
using System;

namespace AlviVik.XAMLUtilities
{
    public class ViewModelTypeFactory : ViewModelFactoryBase
    {
        private Type viewModelType;

        public Type ViewModelType
        {
            get
            {
                return this.viewModelType;
            }
            set
            {
                this.UpdatePropertyValue<ViewModelTypeFactory, Type>("ViewModelType", ref this.viewModelType, value);
            }
        }

        public override bool IsViewModel(object model, IViewModelOwnershipContext context)
        {
            // Needs ViewModelType to be set; a null model is never counted as a view model.
            return ViewModelType.IsInstanceOfType(model);
        }

        /// <summary>
        /// Activator looks for a one-argument constructor that accepts the model and throws when it
        /// finds none.
        /// </summary>
        public override object CreateViewModel(object model, IViewModelOwnershipContext context)
        {
            if (viewModelType.IsInstanceOfType(model))
                return model;
            else
                return Activator.CreateInstance(ViewModelType, model);
        }
    }

    public class ViewModelTypeFactory<TViewModelType> : ViewModelTypeFactory
    {
        public ViewModelTypeFactory()
        {
            this.ViewModelType = typeof(TViewModelType);
        }
    }
}
