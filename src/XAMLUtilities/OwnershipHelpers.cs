/*
 * Finds the nearest owner of a given type by climbing the Owner chain, optionally requiring a
 * predicate to accept it. The climb ends at the first owner that is not itself an IOwnedObject,
 * and the result is then null.
 */
using System;

namespace AlviVik.XAMLUtilities
{
	public static class OwnershipHelpers
	{
		public static TOwnerType GetOwner<TOwnerType>(this IOwnedObject obj, Func<TOwnerType, bool> predicate) where TOwnerType:class
		{
			return GetOwner(obj, typeof(TOwnerType), o => predicate(o as TOwnerType)) as TOwnerType;
		}

		public static TOwnerType GetOwner<TOwnerType>(this IOwnedObject obj) where TOwnerType:class
		{
			return GetOwner(obj, typeof(TOwnerType)) as TOwnerType;
		}
		public static Object GetOwner(this IOwnedObject obj, Type ownerType)
		{
			return GetOwner(obj, ownerType, null);
		}
		public static Object GetOwner(this IOwnedObject obj, Type ownerType, Func<Object, Boolean> predicate)
		{
			for(object owner=obj.Owner; owner!=null; owner=obj.Owner)
			{
				if(ownerType.IsAssignableFrom(owner.GetType()))
				{
					// A null predicate accepts the first owner of the right type.
					if(predicate==null||predicate(owner))
						return owner;
				}
				obj=owner as IOwnedObject;
				if(obj==null)
					break;
			}
			return null;
		}
	}
}
