/*
 * Provides IComparer implementations for sorting: ChainedComparer runs several comparers in turn,
 * and PropertyComparer compares elements by one property read through a generated getter delegate.
 * Both inherit the direction flip from DirectionalComparer. The property is resolved lazily by
 * name, and the cached property is cleared whenever ElementType or PropertyName changes.
 * SetParameters copies all three settings from a collection view and reports whether anything
 * changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace AlviVik.XAMLUtilities
{
    public class ChainedComparer : DirectionalComparer
    {
        public ChainedComparer() {
            this.Comparers = new List<IComparer>();
        }

        public List<IComparer> Comparers { get; private set; }
        /// <summary>
        /// Returns the first non-zero result from the non-null comparers, or 0 when they all tie or
        /// the list is empty. Example: results 0 then -1 give -1, which becomes 1 after a
        /// descending flip.
        /// </summary>
        protected override int CompareInternal(object x, object y) {
            return (from comparer in this.Comparers
                    where comparer != null
                    select comparer.Compare(x, y)).FirstOrDefault(i => i != 0);
        }
    }

    public class PropertyComparer : DirectionalComparer
    {
        private Type elementType;
        private PropertyInfo property;
        private Func<object, object> method;

        private string propertyName;

        public Type ElementType {
            get { return this.elementType; }
            set {
                // A different element type clears PropertyName, which in turn clears the cached
                // property, so ElementType must be set before PropertyName.
                if (this.elementType == value)
                    return;
                this.elementType = value;
                this.PropertyName = null;
            }
        }

        public string PropertyName {
            get { return this.propertyName; }
            set {
                if (this.propertyName == value)
                    return;
                this.propertyName = value;
                this.property = null;
            }
        }

        /// <summary>
        /// Resolves the property by name on the given type and always drops the cached delegate, so
        /// Method rebuilds it for the new property.
        /// </summary>
        protected void RefreshProperty(Type type) {
            if (this.propertyName != null && type != null)
                this.property = type.GetProperty(this.PropertyName);
            else
                this.property = null;

            this.method = null;
        }

        protected Func<object, object> Method {
            get {
                if (this.property != null)
                    return this.property.DeclaringType.GenerateMethodWrapper<Func<object, object>>(ref this.method, this.property.GetGetMethod());
                else
                    return null;
            }
        }

        /// <summary>
        /// When there is no usable getter, resolution is tried on ElementType, then on x's runtime
        /// type, then on y's; if none of them has the property, the elements compare as equal (0).
        /// </summary>
        protected override int CompareInternal(object x, object y) {
            if (this.Method == null) {
                this.RefreshProperty(this.ElementType);
                if (this.Method == null) {
                    this.RefreshProperty(x.GetType());
                    if (this.Method == null) {
                        this.RefreshProperty(y.GetType());
                        if (this.Method == null)
                            return 0;
                    }
                }
            }
            var xValue = this.method(x);
            var yValue = this.method(y);

            // Only the x value is checked for IComparable; in every other case, including a null x
            // value, Comparer.Default does the comparison.
            var xComparable = xValue as IComparable;
            if (xComparable != null)
                return xComparable.CompareTo(yValue);
            else
                return Comparer.Default.Compare(xValue, yValue);
        }

        public bool SetParameters(System.ComponentModel.ICollectionView view, ListSortDirection? direction, string sortProperty) {
            // Returns false when the element type, property name and direction already match;
            // otherwise it assigns all three in this order and returns true.
            if (this.ElementType == view.SourceCollection.GetElementType()
                && this.PropertyName == sortProperty
                && this.SortDirection == direction) { }
            else {
                this.ElementType = view.SourceCollection.GetElementType();
                this.PropertyName = sortProperty;
                this.SortDirection = direction;
                return true;
            }
            return false;
        }
    }

    public class PropertyComparer<TElementType> : PropertyComparer, IEqualityComparer<TElementType>
    {
        public PropertyComparer() {
            this.ElementType = typeof(TElementType);
        }

        /// <summary>
        /// Equality compares the elements themselves. The hash, however, comes from the property
        /// value, or from the element itself when no property resolves, and is 0 for null.
        /// </summary>
        bool IEqualityComparer<TElementType>.Equals(TElementType x, TElementType y) {
            return object.Equals(x, y);
        }

        int IEqualityComparer<TElementType>.GetHashCode(TElementType obj) {
            if (this.Method == null)
                this.RefreshProperty(this.ElementType);
            var value = this.Method != null ? this.Method(obj) : obj;
            return value != null ? value.GetHashCode() : 0;
        }
    }
}
