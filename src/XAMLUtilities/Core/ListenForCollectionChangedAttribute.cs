/*
 * Subscribes to CollectionChanged on the property's value when it is attached and unsubscribes
 * when it is detached, forwarding each event to an owner method named by MethodName. The EventKey
 * carries the owner and this attribute, so the static handler can find both without capturing the
 * instance.
 */
using System;
using System.Collections.Specialized;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Listens for collection changed events on the value of the property and calls {PropertyName}_CollectionChanged on the owner
	/// </summary>
	public class ListenForCollectionChangedAttribute : AttachToPropertyAttribute
	{
		private Action<object, NotifyCollectionChangedEventArgs> collectionChangedMethod;

		/// <summary>
		/// If true, listens weakly to the collection
		/// </summary>
		public bool Weak { get; set; }

		public ListenForCollectionChangedAttribute()
		{
			Weak = false;
		}

		private EventKey GetListeningKey(object owner)
		{
			// Slot 0 holds the owner and slot 1 this attribute; GetOwnerFromKey and GetThisFromKey
			// read those positions, and Detach builds an equal key to remove the listener.
			return new EventKey(Weak, owner, this);
		}

		private static ListenForCollectionChangedAttribute GetThisFromKey(EventKey key)
		{
			return key.GetValue<ListenForCollectionChangedAttribute>(1);
		}

		private static object GetOwnerFromKey(EventKey key)
		{
			return key.GetValue<object>(0);
		}

		/// <summary>
		/// The name of the method to call, defaults to {PropertyName}_CollectionChanged
		/// </summary>
		public string MethodName { get; set; }

		protected override void Attach(object owner, IDataSource dataSource, object newValue)
		{
			var collectionChanged = newValue as INotifyCollectionChanged;

			if (collectionChanged != null)
			{
				// MethodName is fixed on the first attach (property Items gives
				// Items_CollectionChanged) and kept for later attaches.
				WeakEventHelpers.AddCollectionChangedListener(collectionChanged, GetListeningKey(owner), GetAttachedCollectionChangedListener(MethodName ?? (MethodName = DeclaringPropertyName + "_CollectionChanged")));
			}
		}

		private static EventListenerHandler<NotifyCollectionChangedEventArgs> GetAttachedCollectionChangedListener(string methodName)
		{
			return (sender, key, e) =>
			{
				var self = GetThisFromKey(key);
				// The attribute's collectionChangedMethod field is passed by ref as the cache slot
				// for the looked-up delegate.
				var method = MethodCacheAttributeHelpers.GetMethod<Action<object, NotifyCollectionChangedEventArgs>>(self.DeclaringType, typeof(NotifyCollectionChangedEventArgs), methodName, ref self.collectionChangedMethod);
				method(GetOwnerFromKey(key), e);
			};
		}

		protected override void Detach(object owner, IDataSource dataSource, object oldValue)
		{
			var collectionChanged = oldValue as INotifyCollectionChanged;

			if (collectionChanged != null)
			{
				WeakEventHelpers.RemoveCollectionChangedListener(collectionChanged, GetListeningKey(owner));
			}
		}
	}
}
