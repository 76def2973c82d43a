/*
 * Extensions that wrap an object in a weak reference and return an object that already is a
 * WeakReference as it is.
 */
using System;

namespace AlviVik.XAMLUtilities
{
    public static class WeakReferenceHelpers
    {
        public static WeakReference ToWeakReference(this object target)
        {
            var weakRef = target as WeakReference;
            if (weakRef != null)
                return weakRef;
            else
                return new WeakReference<object>(target);
        }

        /// <summary>
        /// C# picks this overload for any argument whose static type is a class other than object,
        /// so the WeakReference check above applies only to arguments typed as object.
        /// </summary>
        public static WeakReference ToWeakReference<TTargetType>(this TTargetType target)
            where TTargetType : class
        {
            return new WeakReference<TTargetType>(target);
        }
    }
}
