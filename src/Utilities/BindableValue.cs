namespace AlviVik.XAMLUtilities {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// A value bound to a dependency property of a target object, which tells a handler of each change of that property.
    /// It is kept on the target itself, under an attached property of type <see cref="BindableValue"/>.
    /// </summary>
    public class BindableValue : DependencyObject {
        static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(BindableValue), new PropertyMetadata(null, ValueChanged));

        // One default storage property for each watched property, so that values watching different properties of one target never meet
        static readonly Dictionary<DependencyProperty, DependencyProperty> defaultStorages = new Dictionary<DependencyProperty, DependencyProperty>();

        readonly DependencyObject target;
        readonly DependencyProperty property;
        DependencyPropertyChangedEventHandler handler;
        bool binding;

        BindableValue(DependencyObject target, DependencyProperty property) {
            this.target = target;
            this.property = property;
        }

        /// <summary>
        /// Starts or stops telling <paramref name="handler"/> of the changes of <paramref name="property"/> on <paramref name="target"/>.
        /// </summary>
        /// <param name="target">The object whose property is watched; it is the sender given to the handler</param>
        /// <param name="enable">True to start, false to stop</param>
        /// <param name="property">The watched property</param>
        /// <param name="storage">The attached property of type <see cref="BindableValue"/> that keeps the watch on the target; null for a default one</param>
        /// <param name="handler">Called on each change; enabling the same handler twice calls it once, and the watch ends with its last handler</param>
        public static void EnableBoundPropertyChanged(DependencyObject target, bool enable, DependencyProperty property, DependencyProperty storage, DependencyPropertyChangedEventHandler handler) {
            if (target == null || property == null)
                return;

            storage = storage ?? GetDefaultStorage(property);
            var value = target.ReadLocalValue(storage) as BindableValue;
            if (value != null && (value.target != target || value.property != property)) {
                value.Unbind();
                target.ClearValue(storage);
                value = null;
            }

            if (enable) {
                if (value == null) {
                    value = new BindableValue(target, property);
                    target.SetValue(storage, value);
                    value.Bind();
                }
                if (handler != null)
                    value.handler = (DependencyPropertyChangedEventHandler)Delegate.Combine(Delegate.Remove(value.handler, handler), handler);
            } else if (value != null) {
                value.handler = handler != null ? (DependencyPropertyChangedEventHandler)Delegate.Remove(value.handler, handler) : null;
                if (value.handler == null) {
                    value.Unbind();
                    target.ClearValue(storage);
                }
            }
        }

        static DependencyProperty GetDefaultStorage(DependencyProperty property) {
            lock (defaultStorages) {
                DependencyProperty storage;
                if (!defaultStorages.TryGetValue(property, out storage)) {
                    storage = DependencyProperty.RegisterAttached(string.Format("{0}BindableValue{1}", property.Name, property.GlobalIndex), typeof(BindableValue), typeof(BindableValue), new PropertyMetadata(null));
                    defaultStorages.Add(property, storage);
                }
                return storage;
            }
        }

        void Bind() {
            // the first transfer of the value is no change
            binding = true;
            try {
                BindingOperations.SetBinding(this, ValueProperty, new Binding { Source = target, Path = new PropertyPath(property), Mode = BindingMode.OneWay });
            } finally {
                binding = false;
            }
        }

        void Unbind() {
            handler = null;
            BindingOperations.ClearBinding(this, ValueProperty);
        }

        static void ValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var value = (BindableValue)sender;
            var handler = value.handler;
            if (value.binding || handler == null)
                return;

            handler(value.target, new DependencyPropertyChangedEventArgs(value.property, e.OldValue, e.NewValue));
        }
    }
}
