using System.Windows;
using System.Xml.Serialization;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// A base class for objects that don't need to make many modifications to <see cref="NotifyPropertyChangedBase"/>, and would
	/// prefer to use themselves as the owner
	/// </summary>
	public class BaseOwnedObject<T>: NotifyPropertyChangedBase, IOwnedObject where T: class
	{
		public static PropertyUpdatePropertyData OwnerProperty = PropertyUpdateData.GetPropertyUpdateData(typeof( BaseOwnedObject<T> ), "Owner");

		private T owner;

		/// <summary>
		/// Setting through the interface accepts either a T or another owned object; for the
		/// latter, the nearest owner of type T is looked up from it.
		/// </summary>
		object IOwnedObject.Owner
		{
			get { return Owner; }
			set
			{
				// A null or a T is stored as is. Any other value is cast to IOwnedObject, so a
				// value that is neither throws here.
				if(value == null || value is T)
				{
					Owner = (T)value;
				}
				else
				{
					Owner = OwnershipHelpers.GetOwner<T>( (IOwnedObject)value );
				}
			}
		}

		[XmlIgnore]
		[CallOnChangedMethod(PassOldValue = true)]
		public T Owner
		{
			get { return owner; }
			set
			{
				this.UpdatePropertyValue<BaseOwnedObject<T>, T>( "Owner", ref owner, value );
			}
		}

		/// <summary>
		/// Found as On{Property}Changed with the old value. It detaches from the previous owner
		/// before attaching to the new one, then runs the parameterless hook.
		/// </summary>
		protected virtual void OnOwnerChanged(T oldValue)
		{
			if (oldValue != null)
			{
				DetachFromOwner( oldValue );
			}

			if (Owner != null)
			{
				AttachToOwner();
			}

			OnOwnerChanged();
		}

		protected virtual void OnOwnerChanged()
		{

		}

		protected virtual void AttachToOwner()
		{

		}

		protected virtual void DetachFromOwner(T oldOwner)
		{

		}
	}
}
