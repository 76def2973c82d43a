using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Attaches to a collection on the object, and listens for collection changed events.  
	/// 
	/// It will also call the following methods on the declaring type, if they exists:
	/// 
	/// [Void]AttachTo{PropertyName}(object item)
	/// {
	///     //Do something
	/// }
	/// 
	/// [Void]DetachFrom{PropertyName}(object item)
	/// {
	///     //Do something
	/// }
	/// 
	/// These will be called after the collection listeners have been attached or detached from the item, and after their own Detach or Attach methods are called.
	/// Will also call AttachTo on all items already present in the list.  
	/// 
	/// To subscribe to only the CollectionChanged event, use <see cref="ListenForCollectionChangedAttribute"/>.
	/// </summary>
	public class AttachedListAttribute: AttachToPropertyAttribute
	{
		/// <summary>
		/// Filled by Populate from AttachTo{Property} and DetachFrom{Property} on the declaring
		/// type. The item handlers tolerate null here.
		/// </summary>
		private Action<object, object> attachMethod;
		private Action<object, object> detachMethod;
		/// <summary>
		/// Keeps a snapshot of each attached list's items, keyed weakly by the list. A Reset
		/// carries no old items, so this is how the items the list held get detached.
		/// </summary>
		private readonly ConditionalWeakTable<object, object[]> attachedItems = new ConditionalWeakTable<object, object[]>();

		/// <summary>
		/// If true, attaches weakly to the collection, allows weak references to the object, and overrides the default behavior of 
		/// Ownership (<see cref="OwnedListAttribute"/>), which constructs a strong relationship with the owning object
		/// </summary>
		public bool Weak { get; set; }

		/// <summary>
		/// Ensures that this attribute is not constructed multiple times if this attribute is on multiple properties
		/// </summary>
		public bool Populated { get; set; }

		private void Populate()
		{
            // Runs only once per attribute instance, so every owner of the property shares the
            // looked-up methods.
            if (Populated)
            {
                return;
            }
            Populated = true;

			MethodCacheAttributeHelpers.GetMethod<Action<object, object>>(DeclaringType, typeof(object),
				string.Format("AttachTo{0}", DeclaringPropertyName), ref attachMethod);

			MethodCacheAttributeHelpers.GetMethod<Action<object, object>>(DeclaringType, typeof(object),
				string.Format("DetachFrom{0}", DeclaringPropertyName), ref detachMethod);
		}

		/// <summary>
		/// Attaches to the collection changed event of the given collection, also calls AttachToItem on all objects already in the collection
		/// </summary>
		/// <param name="owner">The owner</param>
		/// <param name="newValue">The collection to attach to</param>
		protected override void Attach(object owner, IDataSource dataSource, object newValue)
		{
			var collectionChanged = newValue as INotifyCollectionChanged;

			if (collectionChanged == null)
			{
				return;
			}

			// The key holds this attribute, the owner, the collection and Weak at indexes 0 to 3.
			// CollectionChanged reads them back by those indexes, so both places must change
			// together.
			WeakEventHelpers.AddCollectionChangedListener(collectionChanged, new EventKey(true, this, owner, collectionChanged, Weak), CollectionChanged);

			// Only IList values are walked and snapshotted. Other INotifyCollectionChanged values
			// get the listener but no per-item attach.
			var collection = newValue as IList;

			if (collection != null)
			{
				foreach (var item in collection)
				{
					AttachToItem(item, owner, collection, Weak);
				}
				// Taken after attaching, so a later Reset detaches exactly these items.
				attachedItems.AddOrUpdate(collection, collection.Cast<object>().ToArray());
			}
		}

		/// <summary>
		/// Detaches from the collection changed event, also calls DetachFromItem on all objects in the collection
		/// </summary>
		/// <param name="owner">The owner</param>
		/// <param name="oldValue">The old value to detach from</param>
		protected override void Detach(object owner, IDataSource dataSource, object oldValue)
		{
			var collectionChanged = oldValue as INotifyCollectionChanged;

			if (collectionChanged == null)
			{
				return;
			}

			// Built from the same values as in Attach, so the removal can match the registered
			// listener.
			WeakEventHelpers.RemoveCollectionChangedListener(collectionChanged, new EventKey(true, this, owner, collectionChanged, Weak));

			var collection = oldValue as IList;

			if (collection != null)
			{
				foreach (var item in collection)
				{
					DetachFromItem(item, owner, collection, Weak);
				}
			}
		}

		/// <summary>
		/// The static method that responds to collection changed events
		/// </summary>
		/// <param name="sender">The object sending the message</param>
		/// <param name="key">The event key containing reference pieces of information</param>
		/// <param name="e">The collection changed event args</param>
		private static void CollectionChanged(object sender, EventKey key, NotifyCollectionChangedEventArgs e)
		{
			// Static, so the delegate has no target object; the attribute, owner and list all come
			// out of the key.
			var self = key.GetValue<AttachedListAttribute>(0);
			var owner = key.GetValue<object>(1);
			var collection = key.GetValue<IList>(2);
			var weak = key.GetValue<bool>(3);

			//If any items were removed or replaced, detach from them
			if(e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
			{
				// Replace is handled as a remove followed by an add, so the old item is detached
				// before its replacement is attached.
				foreach(var thisItem in e.OldItems)
				{
				    self.DetachFromItem( thisItem, owner, collection, weak );
				}
			}

			//If the list was reset (cleared), detach from the items it held and attach to the items it holds now
			object[] heldItems;
			// With no snapshot for this list, a Reset detaches and attaches nothing.
			if(e.Action == NotifyCollectionChangedAction.Reset && self.attachedItems.TryGetValue(collection, out heldItems))
			{
				foreach(var thisItem in heldItems)
				{
				    self.DetachFromItem( thisItem, owner, collection, weak );
				}
				foreach(var newItem in collection)
				{
				    self.AttachToItem( newItem, owner, collection, weak );
				}
			}

			//If anything was added or replaced, attach to the new items
			if(e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
			{
				foreach(var newItem in e.NewItems)
				{
				    self.AttachToItem( newItem, owner, collection, weak );
				}
			}

			// Refreshed after every action, Move included, so the next Reset sees the current
			// contents.
			self.attachedItems.AddOrUpdate(collection, collection.Cast<object>().ToArray());
		}

		/// <summary>
		/// The virtual method that handles attaching to the new item
		/// </summary>
		/// <param name="newItem">The new item</param>
		/// <param name="owner">The owner of this property</param>
		/// <param name="collection">The list this was attached from</param>
		/// <param name="weak">True if the relationship should be weak</param>
		protected virtual void AttachToItem(object newItem, object owner, IList collection, bool weak)
		{
			// Hooks are called as (owner, item). When no hook was found, the base does nothing.
			Populate();

			if (attachMethod != null)
			{
				attachMethod(owner, newItem);
			}
		}

		/// <summary>
		/// The virtual method that handles detaching from the old item
		/// </summary>
		/// <param name="oldItem"></param>
		/// <param name="owner"></param>
		/// <param name="collection">The list this was attached from</param>
		/// <param name="weak">True if the relationship should be weak</param>
		protected virtual void DetachFromItem(object oldItem, object owner, IList collection, bool weak)
		{
			// OwnedListAttribute clears ownership before calling this, so its hook sees an item
			// that is already released.
			Populate();

			if(detachMethod != null)
			{
				detachMethod(owner, oldItem);
			}
		}
	}
}
