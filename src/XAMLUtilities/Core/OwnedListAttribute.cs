/*
 * Extends the attached list so that items added to the collection get the list's owner and the
 * list itself as ParentList, while removed items have these cleared.
 */
using System.Collections;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// An attached list that sets the owner and parent list of the items in the list
	/// </summary>
	public class OwnedListAttribute : AttachedListAttribute
	{
		public OwnedListAttribute()
		{
			Priority = PropertyStoragePriority.High;
		}

		protected override void AttachToItem(object newItem, object owner, IList parentList, bool weak)
		{
			base.AttachToItem(newItem, owner, parentList, weak);
			SetOwner(newItem, owner, parentList, weak);
		}

		private static void SetOwner(object newItem, object owner, IList parentList, bool weak)
		{
			var ownedObject = newItem as IOwnedObject;

			if (ownedObject != null)
			{
				// A weak list only claims items that have no owner yet.
				if (!weak || ownedObject.Owner == null)
				{
					ownedObject.Owner = owner;
				}
			}

			var listedObject = newItem as IListedObject;

			if (listedObject != null)
			{
				listedObject.ParentList = parentList;
			}
		}

		protected override void DetachFromItem(object oldItem, object owner, IList collection, bool weak)
		{
			var ownedObject = oldItem as IOwnedObject;
			// Owner is cleared unless the list is weak and the item now belongs to another owner;
			// ParentList is always cleared.
			SetOwner(oldItem, null, null, weak && (ownedObject == null || ownedObject.Owner != owner));
			base.DetachFromItem(oldItem, owner, collection, weak);
		}
	}
}
