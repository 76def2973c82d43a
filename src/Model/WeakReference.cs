using System;

namespace AlviVik.XAMLUtilities
{
    /// <summary>
    /// A typed weak reference; a value type target, which only a box would hold, is held strongly
    /// </summary>
    public class WeakReference<T> : WeakReference, IWeakReference
    {
        private readonly object strongTarget;

        public WeakReference(T target)
            : this((object)target)
        {
        }

        private WeakReference(object target)
            : base(target)
        {
            if (target is ValueType)
                strongTarget = target;
        }

        public new T Target
        {
            get { return (T)base.Target; }
        }
    }
}
