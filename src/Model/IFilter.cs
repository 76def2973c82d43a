/*
 * Change-notifying filter that produces a predicate over objects and can be cleared.
 */
using System;
using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
    public interface IFilter : INotifyPropertyChanged
    {
        Predicate<object> GetFilter();

        void Clear();
    }
}
