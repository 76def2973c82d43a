/*
 * Reference-counted registry of event listeners keyed by EventKey, used to subscribe to
 * PropertyChanged and CollectionChanged through WPF weak event managers or with ordinary handlers,
 * depending on the key's Weak flag. Adding with the same key reuses one listener and raises its
 * count; removing lowers the count, drops the entry at zero and detaches the listener. A
 * one-second dispatcher timer drops entries whose key is no longer alive unless purging is
 * suspended, and each listener forwards events only while its key is alive.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;

namespace AlviVik.XAMLUtilities
{
    public static class WeakEventHelpers
    {
        /// <summary>
        /// Maps each key to its registration count and listener. The entry keeps the listener
        /// reachable, since the weak event managers hold listeners only weakly.
        /// </summary>
        private static Dictionary<EventKey, KeyValuePair<int, IEventListener>> activeListeners = new Dictionary<EventKey,KeyValuePair<int,IEventListener>>();
        /// <summary>
        /// Created on the dispatcher of the thread that first uses this class.
        /// </summary>
        private static DispatcherTimer timer;


        /// <summary>
        /// Returns null rather than a default pair, so callers can tell a missing key apart.
        /// </summary>
        private static KeyValuePair<int, IEventListener>? GetExistingListener<TEventArgs>(EventKey key)
            where TEventArgs : EventArgs
        {
            KeyValuePair<int,IEventListener> listener;
            if (activeListeners.TryGetValue(key, out listener))
                return listener;
            else
                return null;
        }


        /// <summary>
        /// Reuses the listener already registered for the key, ignoring the new handler, and raises
        /// the count. For example, two adds with one key give a count of 2 and only the first
        /// handler is called.
        /// </summary>
        private static IEventListener RegisterListener<TEventArgs>(EventKey key, EventListenerHandler<TEventArgs> handler)
            where TEventArgs : EventArgs
        {
            IEventListener retVal;
            var listener = GetExistingListener<TEventArgs>(key);
            if (listener == null)
            {
                retVal = new EventListener<TEventArgs>(handler) { Key = key };
                listener = new KeyValuePair<int, IEventListener>(0, retVal);
            }
            else
                retVal = listener.Value.Value;

            activeListeners[key] =  new KeyValuePair<int,IEventListener>(listener.Value.Key + 1, retVal);

            return retVal;
        }

        /// <summary>
        /// Returns the listener even when its count reaches zero and the entry is removed, so the
        /// caller can still detach it; returns null for a key that was never registered. For
        /// example, a count of 2 becomes 1 and the entry stays.
        /// </summary>
        private static IEventListener UnregisterListener(EventKey key)
        {
            KeyValuePair<int, IEventListener> listener;
            if (!activeListeners.TryGetValue(key, out listener))
                return null;

            if (listener.Key == 1)
                activeListeners.Remove(key);
            else
                activeListeners[key] = new KeyValuePair<int, IEventListener>(listener.Key - 1, listener.Value);

            return listener.Value; ;
        }

        /// <summary>
        /// Weak keys need no wrapping because the manager filters by propertyName itself, and an
        /// empty name subscribes to all changes.
        /// </summary>
        public static void AddPropertyChangedListener(this INotifyPropertyChanged dataSource, EventKey key, string propertyName, EventListenerHandler<PropertyChangedEventArgs> handler)
        {
            if (!key.Weak && !string.IsNullOrEmpty(propertyName))
            {
                var oldHandler = handler;
                // this effectivly double dispatches the events. i.e. all events go to all listeners. we solve this by watching propertyChanged, which
                // has the secondard benefit of making strong events still fireable by filtering the event handler here.
                handler = (s, k, e) =>
                {
                    if (e.PropertyName == propertyName)
                        oldHandler(s, k, e);
                };
            }

            // On a reused key the handler built above is discarded in favour of the one registered
            // first.
            var eventListener = RegisterListener(key, handler);
            if (key.Weak)
                PropertyChangedEventManager.AddListener(dataSource, eventListener, propertyName);
            else
                dataSource.PropertyChanged += eventListener.FireEvent;

        }

        /// <summary>
        /// Lowers the count before detaching and does nothing for an unknown key; the key's Weak
        /// flag must match the one used when adding.
        /// </summary>
        public static void RemovePropertyChangedListener(this INotifyPropertyChanged dataSource, EventKey key, string propertyName)
        {
            var listener = UnregisterListener(key);
            if (listener != null)
            {
                if (key.Weak)
                    PropertyChangedEventManager.RemoveListener(dataSource, listener, propertyName);
                else
                    dataSource.PropertyChanged -= listener.FireEvent; // do not throw an exception here because this pattern can be used to safely remove the listener.
            }
        }

        /// <summary>
        /// Counts registrations the same way as the property listeners, with no name filter.
        /// </summary>
        public static void AddCollectionChangedListener(this INotifyCollectionChanged collection, EventKey key, EventListenerHandler<NotifyCollectionChangedEventArgs> handler)
        {
            var eventListener = RegisterListener(key, handler);
            if (key.Weak)
                CollectionChangedEventManager.AddListener(collection, eventListener);
            else
                collection.CollectionChanged += eventListener.FireEvent;
        }

        public static void RemoveCollectionChangedListener(this INotifyCollectionChanged collection, EventKey key)
        {
            var listener = UnregisterListener(key);
            if (listener != null)
            {
                if (key.Weak)
                    CollectionChangedEventManager.RemoveListener(collection, listener);
                else
                    collection.CollectionChanged -= listener.FireEvent; // do not throw an exception here because this pattern can be used to safely remove the listener.
            }
        }

        /// <summary>
        /// Starts the one-second purge at DataBind priority the first time the class is used.
        /// </summary>
        static WeakEventHelpers()
        {
            timer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.DataBind, PurgeList, Dispatcher.CurrentDispatcher);
            timer.Start();
        }

        /// <summary>
        /// Calling this runs the static constructor if it has not run yet, so the timer is created
        /// on the caller's dispatcher.
        /// </summary>
        public static void StartTimer()
        {

        }

        /// <summary>
        /// Nesting counter: each true adds one and each false subtracts one, and purging resumes
        /// only at zero. For example, true, true, false leaves purging suspended.
        /// </summary>
        private static int suspendPurgeCount = 0;
        public static bool SuspendPurge
        {
            get { return suspendPurgeCount != 0; }
            set
            {
                if (value)
                    ++suspendPurgeCount;
                else
                    --suspendPurgeCount;
            }
        }

        /// <summary>
        /// Drops every entry whose key is dead, whatever its count, without detaching the listener;
        /// such listeners stay inert because they check Key.IsAlive. Keys are copied to an array
        /// first because the dictionary cannot change during enumeration.
        /// </summary>
        public static void PurgeList(object sender, EventArgs e)
        {
            if (SuspendPurge)
                return;

            var deadRefs = activeListeners.Keys.Where(key => !key.IsAlive).ToArray();
            foreach (var deadRef in deadRefs)
                activeListeners.Remove(deadRef);
        }
    }

    /// <summary>
    /// Forwards both weak-manager deliveries and plain event calls to an EventListenerHandler,
    /// passing its key along.
    /// </summary>
    public class EventListener<TEventArgs> : IEventListener
        where TEventArgs : EventArgs
    {
        public EventListener(EventListenerHandler<TEventArgs> eventReceived)
        {
            EventReceived += eventReceived;
        }

        public EventKey Key { get; set; }

        public event EventListenerHandler<TEventArgs> EventReceived;

        /// <summary>
        /// Returns true even when the key is dead and the handler is skipped.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, Object sender, EventArgs e)
        {
            if (Key.IsAlive) // this keeps from holding onto the sender if no one else is.
                EventReceived(sender, Key, e as TEventArgs);

            return true;
        }

        /// <summary>
        /// The args are cast with as, so args of another type reach the handler as null.
        /// </summary>
        public void FireEvent(object sender, EventArgs e)
        {
            if (Key.IsAlive)
                EventReceived(sender, Key, e as TEventArgs);
        }
    }

    /// <summary>
    /// Receives the sender, the key the listener was registered under, and the typed args.
    /// </summary>
    public delegate void EventListenerHandler<TEventArgs>(Object sender, EventKey key, TEventArgs e)
        where TEventArgs : EventArgs;
}
