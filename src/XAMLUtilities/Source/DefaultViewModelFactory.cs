using System;
using System.Collections.Generic;
using System.Linq;

namespace AlviVik.XAMLUtilities
{
    /// <summary>
    /// Resolves the factory from a ViewModelAttribute on the context's type or the model's type.
    /// </summary>
    public class DefaultViewModelFactory : ViewModelFactoryBase
    {
        /// <summary>
        /// Gets a cache of model types and their <see cref="ViewModelAttribute"/>.
        /// </summary>
        private static Dictionary<Type, IViewModelFactory> attributes = new Dictionary<Type, IViewModelFactory>();

        /// <summary>
        /// Gets the <see cref="ViewModelAttribute"/> defined on the type of the provided object, if any.
        /// </summary>
        private IViewModelFactory GetViewModelAttribute(object o)
        {
            if (o != null)
            {
                var type = o.GetType();

                IViewModelFactory attr;
                // Lookups that find no attribute are cached as null too, so each runtime type is
                // reflected only once. The cache is static and shared by every instance.
                if (!attributes.TryGetValue(type, out attr))
                {
                    // The attribute is inherited from base types, and only the first one found is
                    // used. An attribute that is not an IViewModelFactory gives null.
                    attr = o.GetType().GetCustomAttributes(typeof(ViewModelAttribute), true).FirstOrDefault() as IViewModelFactory;
                    attributes[type] = attr;
                }

                return attr;
            }

            return null;
        }

        /// <summary>
        /// Creates a view model for the given model.
        /// </summary>
        public override object CreateViewModel(object model, IViewModelOwnershipContext context)
        {
            // Returns null when neither the context nor the model carries the attribute.
            var factory = GetRealFactory(model, context);
            if (factory != null)
                return factory.CreateViewModel(model, context);

            return null;
        }

        private IViewModelFactory GetRealFactory(object model, IViewModelOwnershipContext context)
        {
            // An attribute on the context's type overrides the one on the model's type.
            return GetViewModelAttribute(context) ?? GetViewModelAttribute(model);
        }

        /// <summary>
        /// Gets a value which indicates whether the given model is a view model in the given context.
        /// </summary>
        public override bool IsViewModel(object model, IViewModelOwnershipContext context)
        {
            var factory = GetRealFactory(model, context);
            // With no factory found, nothing counts as a view model.
            return factory == null ? false : factory.IsViewModel(model, context); 
        }
    }
}
