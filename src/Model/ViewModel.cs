/*
 * Attached properties and extensions that turn models into view models. Content set on a
 * ContentControl or ContentPresenter is coerced through CreateViewModel. CreateViewModel looks for
 * a factory on the ownership context first, then among factories registered for the context's type
 * or the model's type, and gives unowned results an owner. An inherited Factory property
 * re-coerces content whenever it changes. Other members expose a selector's selected container
 * content, keep an honorary wrapper's Model in step with a Model property, and walk chains of
 * wrappers or states.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System;

namespace AlviVik.XAMLUtilities
{
    public static class ViewModel
    {

        /// <summary>
        /// Because the value is inherited, the callback runs on every element whose effective value
        /// changes, including descendants that inherit it.
        /// </summary>
        public static readonly DependencyProperty FactoryProperty = DependencyProperty.RegisterAttached("Factory", typeof(IViewModelFactory), typeof(ViewModel),
            new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.Inherits, FactoryChanged));

        /// <summary>
        /// Keyed by exact runtime type, because lookups use GetType(); a registration for a base
        /// type is not found for subclasses.
        /// </summary>
        private static Dictionary<Type, Func<object, IViewModelOwnershipContext, IViewModelFactory>> registeredViewModelFactories = new Dictionary<Type, Func<object, IViewModelOwnershipContext, IViewModelFactory>>();

        /// <summary>
        /// Runs before the first use of any ViewModel member, so content coercion is installed only
        /// once something touches this class.
        /// </summary>
        static ViewModel()
        {
            FilterPropertyForViewModel(ContentControl.ContentProperty, typeof(ContentControl));
            FilterPropertyForViewModel(ContentControl.ContentProperty, typeof(ContentPresenter));
        }

        /// <summary>
        /// Makes every value set on the property for this type pass through GetViewModelForModel.
        /// </summary>
        private static void FilterPropertyForViewModel(DependencyProperty property, Type type)
        {
            var metaData = property.GetMetadata(type);

            // hacks to make the metadata modifyable
            var isSealedProperty = metaData.GetType().GetProperty("Sealed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // Sealed metadata rejects changes, so the non-public Sealed flag is cleared first.
            isSealedProperty.SetValue(metaData, false, null);

            // Assignment replaces any coerce callback this metadata already had rather than
            // chaining to it.
            metaData.CoerceValueCallback = (d, baseValue) =>
                GetViewModelForModel(d, baseValue);
            // Seals the metadata again so that only the callback differs from before.
            isSealedProperty.SetValue(metaData, true, null);
        }

        /// <summary>
        /// Non-UI elements keep the raw value; for UI elements a null result, such as when no
        /// factory is found, also falls back to the raw value.
        /// </summary>
        private static object GetViewModelForModel(DependencyObject d, object baseValue)
        {
            var uiElement = d as UIElement;
            if (uiElement != null)
                return CreateViewModel(baseValue, DependencyObjectViewModelOwnershipContext.Get(uiElement)) ?? baseValue;
            else
                return baseValue;
        }

        public static IViewModelFactory GetFactory(this DependencyObject obj)
        {
            return (IViewModelFactory)obj.GetValue(FactoryProperty);
        }

        public static void SetFactory(this DependencyObject obj, IViewModelFactory value)
        {
            obj.SetValue(FactoryProperty, value);
        }

        /// <summary>
        /// Re-runs coercion so existing content is wrapped again under the new factory; null
        /// content is skipped.
        /// </summary>
        private static void FactoryChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DependencyObject obj = sender as DependencyObject;
            var model = obj.GetValue(ContentControl.ContentProperty);
            if (model != null)
                obj.CoerceValue(ContentControl.ContentProperty);
        }

        /// <summary>
        /// Registers one fixed factory for every call and replaces any earlier registration for the
        /// same type.
        /// </summary>
        public static void RegisterViewModelFactory(Type type, IViewModelFactory factory)
        {
            registeredViewModelFactories[type] = (a, b) => factory;
        }

        /// <summary>
        /// The creator receives the model and the context, so it can choose a different factory on
        /// each call.
        /// </summary>
        public static void RegisterViewModelFactory(Type type, Func<object, IViewModelOwnershipContext, IViewModelFactory> factoryCreator)
        {
            registeredViewModelFactories[type] = factoryCreator;
        }

        /// <summary>
        /// The resolution order is the context's own factory, then a registration for the context's
        /// exact type, then one for the model's exact type, else null.
        /// </summary>
        public static IViewModelFactory ResolveViewModelFactory(this object model, IViewModelOwnershipContext context)
        {
            IViewModelFactory factory = null;

            if (context != null)
                factory = context.GetFactory();

            if (factory != null)
                return factory;

            Func<object, IViewModelOwnershipContext, IViewModelFactory> factoryCreator = null;
            // Short-circuits, so when the context's type is registered the model's type is never
            // checked; the creator can still return null.
            if ((context != null && registeredViewModelFactories.TryGetValue(context.GetType(), out factoryCreator))
                || (model != null && registeredViewModelFactories.TryGetValue(model.GetType(), out factoryCreator)))
                return factoryCreator(model, context);
            else
                return null;
        }

        public static object GetDisplayObject(this object model, object view)
        {
            return model.GetDisplayObject(view, null);
        }
        /// <summary>
        /// The one-argument overload passes a null viewID, which clears the ViewID of any
        /// IViewModel result, including a model that already is one.
        /// </summary>
        public static object GetDisplayObject(this object model, object view, string viewID)
        {
            // When no factory applies, the model itself is displayed.
            var retVal = model.CreateViewModel(view) ?? model;
            if (retVal != null)
            {
                var viewModel = retVal as IViewModel;
                if (viewModel != null)
                {
                    viewModel.ViewID = viewID;
                }
            }
            
            return retVal;
        }

        /// <summary>
        /// The view doubles as the ownership context only when it implements one; otherwise only a
        /// factory registered for the model's type can apply, and null means none was found.
        /// </summary>
        public static object CreateViewModel(this object model, object view)
        {
            IViewModelOwnershipContext context = view as IViewModelOwnershipContext;
            var factory = model.ResolveViewModelFactory(context);
            if (factory != null)
            {
                object retVal = model;
                // Returns the model unchanged when the factory already accepts it as a view model.
                if (!factory.IsViewModel(model, context))
                    retVal = factory.CreateViewModel(model, context);

                IOwnedObject ownedObject = retVal as IOwnedObject;
                // Only results without an owner get one, so an existing owner is never replaced;
                // this includes the model returned as it is.
                if (ownedObject != null && ownedObject.Owner == null)
                {
                    // give this view model a proper owner.
                    if (context != null)
                    {
                        // use the ownership context
                        context.AssignOwnership(ownedObject);
                    }
                    else
                    {
                        // use whatever came in here.
                        ownedObject.Owner = view;
                    }
                }

                return retVal;
            }
            else
                return null;
        }


        /// <summary>
        /// Marks selectors that already carry the SelectionChanged handler, so the handler is
        /// attached at most once per selector.
        /// </summary>
        private static readonly DependencyProperty IsInitializedProperty = DependencyProperty.RegisterAttached("IsInitialized",
            typeof(bool), typeof(ViewModel), new UIPropertyMetadata(false));

        private static bool GetIsInitialized(this Selector obj)
        {
            return (bool)obj.GetValue(IsInitializedProperty);
        }

        private static void SetIsInitialized(this Selector obj, bool value)
        {
            obj.SetValue(IsInitializedProperty, value);
        }

        /// <summary>
        /// Two-way and updated on every change, so a binding receives the selected container's
        /// content, which may be a view model produced by content coercion.
        /// </summary>
        public static readonly DependencyProperty SelectedViewProperty = DependencyProperty.RegisterAttached("SelectedView",
          typeof(object), typeof(ViewModel), new FrameworkPropertyMetadata(null,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
          {
              CoerceValueCallback = CoerceSelectedView,
              DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
          });

        public static object GetSelectedView(this Selector obj)
        {
            return obj.GetValue(SelectedViewProperty);
        }

        public static void SetSelectedView(this Selector obj, object value)
        {
            obj.SetValue(SelectedViewProperty, value);
        }

        /// <summary>
        /// Coercion serves as a hook: the first time a value is coerced, the selector subscribes to
        /// SelectionChanged. The value passes through unchanged, and a selector whose SelectedView
        /// is never set never subscribes.
        /// </summary>
        private static object CoerceSelectedView(DependencyObject obj, object value)
        {
            var selector = obj as Selector;
            if (!selector.GetIsInitialized())
            {
                selector.SelectionChanged += Selector_SelectionChanged;
                selector.SetIsInitialized(true);
            }

            return value;
        }

        /// <summary>
        /// Reads the selected container's Content rather than SelectedItem. A container that is not
        /// generated yields null, and index -1 means nothing is selected.
        /// </summary>
        private static void Selector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selector = sender as Selector;
            if (selector.SelectedIndex > -1)
                selector.SetSelectedView(selector.ItemContainerGenerator.ContainerFromIndex(selector.SelectedIndex)?.GetValue(ContentControl.ContentProperty));
            else
                selector.SetSelectedView(null);
        }

        /// <summary>
        /// While set, the wrapper's Model follows the element's Model attached property, or the
        /// element itself when that property is null.
        /// </summary>
        public static readonly DependencyProperty HonoraryViewModelProperty =
            DependencyProperty.RegisterAttached("HonoraryViewModel", typeof(IWrapperViewModel), typeof(ViewModel),
            new PropertyMetadata(null, HonoraryViewModelChanged));

        public static IWrapperViewModel GetHonoraryViewModel(DependencyObject obj)
        {
            return (IWrapperViewModel)obj.GetValue(HonoraryViewModelProperty);
        }

        public static void SetHonoraryViewModel(this DependencyObject obj, IWrapperViewModel value)
        {
            obj.SetValue(HonoraryViewModelProperty, value);
        }

        /// <summary>
        /// Detaches the old wrapper by clearing its Model before the new wrapper receives the
        /// current model.
        /// </summary>
        private static void HonoraryViewModelChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldViewModel = e.OldValue as IWrapperViewModel;
            if(oldViewModel != null)
                oldViewModel.Model = null;

            // do this to update the model.
            ModelChanged(sender, e);
        }

        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(ViewModel),
            new PropertyMetadata(null, ModelChanged));

        public static object GetModel( DependencyObject obj)
        {
            return obj.GetValue(ModelProperty);
        }

        public static void SetModel(DependencyObject obj, object value)
        {
            obj.SetValue(ModelProperty, value);
        }

        /// <summary>
        /// For example, with Model null the honorary wrapper wraps the element itself; with no
        /// honorary wrapper the change does nothing.
        /// </summary>
        private static void ModelChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var obj = sender as DependencyObject;
            var viewModel = GetHonoraryViewModel(obj);
            if (viewModel != null)
                viewModel.Model = GetModel(obj) ?? obj;
        }

        /// <summary>
        /// With includeSelf false the search starts at owner.Model. It walks down Model links and
        /// returns the first match of the requested type, or default when the chain reaches a
        /// non-wrapper or null.
        /// </summary>
        public static TModelType FindModel<TModelType>(this IWrapperViewModel owner, bool includeSelf)
        {
            if (!includeSelf)
                owner = owner.Model as IWrapperViewModel;

            while (owner != null)
            {
                if (owner is TModelType)
                    return (TModelType)(object)owner;

                owner = owner.Model as IWrapperViewModel;
            }

            return default(TModelType);
        }

        /// <summary>
        /// Returns the innermost wrapper, the first whose Model is not itself a wrapper; owner must
        /// not be null.
        /// </summary>
        public static IWrapperViewModel FindBottomModel(this IWrapperViewModel owner)
        {
            while (owner.Model is IWrapperViewModel)
                owner = owner.Model as IWrapperViewModel;

            return owner;
        }

        /// <summary>
        /// Follows CurrentState links from the top level and returns the first state of the
        /// requested type, or null.
        /// </summary>
        public static TStateType FindCurrentState<TStateType>(this IHaveState topLevel) where TStateType : class
        {
            while (topLevel != null)
            {
                if (topLevel is TStateType)
                    return topLevel as TStateType;

                topLevel = topLevel.CurrentState as IHaveState;
            }

            return default(TStateType);
        }
    }
}
