/*
 * Weak-event listener that can also be attached directly as an ordinary event handler through
 * FireEvent.
 */
using System;
using System.Windows;

namespace AlviVik.XAMLUtilities
{
    public interface IEventListener : IWeakEventListener
    {        
        void FireEvent(object sender, EventArgs e);
    }
}
