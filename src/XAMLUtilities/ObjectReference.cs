/*
 * Lets one data item refer to another that lives in a named list of a model root. The list is
 * found through the ModelRootAttribute on the list element type. A reference holds either the
 * object itself or, while unresolved, just its ID, and setting one clears the other.
 * CreateReferencedObject resolves a stored ID by looking it up in the root's list. The static
 * class resolves the root and list name for any type, and the generic class caches them once per
 * closed type in its static constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace AlviVik.XAMLUtilities
{
	public static class ObjectReference
	{
		public static Type GetModelRootType(Type listType, out string listName)
		{
			// When the attribute is missing, both the list name and the root type come back null.
			var attribute = listType.GetCustomAttributes(typeof(ModelRootAttribute), true).FirstOrDefault() as ModelRootAttribute;
			if (attribute != null)
			{
				listName = attribute.ListName;
				return attribute.ModelRootType;
			}
			listName = null;
			return null;
		}
		public static ObservableList<TListType> GetObjectList<TListType>()
		{
			string objectListName;
			var modelRootType = GetModelRootType(typeof(TListType), out objectListName);
			
			return GetObjectList<TListType>(objectListName, modelRootType);
		}
		public static ObservableList<TListType> GetObjectList<TListType>(string listName, Type modelRootType)
		{
			var modelRoot = ModelRoots.GetModelRoot(modelRootType);

			// Without a list name, the element type's simple name is used; for example, a list of
			// Person items is requested as "Person".
			return modelRoot.GetData<TListType>(listName ?? typeof(TListType).Name);
		}
	}
	
	[InvalidateOnPropertyChange(Weak = true)]
	[DataSerializer(null, new Type[] { typeof(ObjectReferenceSerializer) })]
	public class ObjectReference<TObjectType, TListType> : BaseOwnedObject, IObjectReference<TListType>, IObjectReference, ICopyable, IComparable
		where TObjectType : class, TListType
		where TListType : class, IDataItem
	{
		public static PropertyUpdatePropertyData ReferencedObjectProperty;

		static Type modelRootType;
		static string ObjectListName;

		static ObjectReference()
		{
			ReferencedObjectProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ObjectReference<TObjectType, TListType>), "ReferencedObject");

			// TListType is required to carry ModelRootAttribute, because the root type and list
			// name are read straight from it and stored once per closed generic type.
			ModelRootAttribute attribute = typeof(TListType).GetCustomAttributes(typeof(ModelRootAttribute), true).FirstOrDefault() as ModelRootAttribute;
			modelRootType = attribute.ModelRootType;
			ObjectListName = attribute.ListName;
		}
		
		public ObjectReference () : base()
		{
		}
		
		public ObjectReference (TObjectType referencedObject) : this()
		{
			ReferencedObject = referencedObject;
		}
		
		public Type ModelRootType { get { return modelRootType; } }
		public Type ReferencedObjectType { get { return typeof(TObjectType); } }

		// Yields only the list items that are TObjectType and filters out other subtypes of
		// TListType.
		public IEnumerable<TObjectType> Choices { get { return ObjectReference<TObjectType, TListType>.GetObjectList().OfType<TObjectType>(); } }

		string referencedID;
		public string ReferencedID
		{
			// Prefers the live object's ID; the stored ID is used only when no object is set.
			get { return ReferencedObject != null ? ReferencedObject.ID : referencedID; }
			// Clearing the object first also nulls referencedID, so the ID must be stored
			// afterwards; this leaves the reference unresolved with only the ID kept.
			set { ReferencedObject = null; referencedID = value; }
		}

		protected virtual void OnReferencedObjectChanged(TObjectType oldvalue)
		{
		}

		TObjectType _ReferencedObject;

		[CallOnChangedMethod(PassOldValue=true)]
		[Lazy]
		public TObjectType ReferencedObject
		{
			get { return ReferencedObjectProperty.GetPropertyValue(this, ref _ReferencedObject); }
			// Clears any pending ID so that an object assigned directly takes precedence over it.
			set { referencedID = null; ReferencedObjectProperty.UpdatePropertyValue(this, ref _ReferencedObject, value); }
		}

		// Returns null when no ID is pending; otherwise it finds the item by ID in the root's list
		// and casts it to TObjectType, so a list item of another type throws InvalidCastException.
		protected TObjectType CreateReferencedObject()
		{
			if (referencedID != null)
			{
				var list = GetObjectList();
				return (TObjectType)list.FindByID(referencedID);
			}
			return null;
		}

		
		public static ModelRoot GetModelRoot()
		{
			return ModelRoots.GetModelRoot(modelRootType);
		}
		
		public static ObservableList<TListType> GetObjectList()
		{
			return ObjectReference.GetObjectList<TListType>(ObjectListName, modelRootType);
		}
		
		object IObjectReference.ReferencedObject
		{
			get { return ReferencedObject; }
			// A value of a different type becomes null through the as-cast, which clears the
			// reference.
			set { ReferencedObject = value as TObjectType; }
		}

		IEnumerable IObjectReference.Choices
		{
			get { return Choices; }
		}
		
		// Copies the resolved object rather than the ID, which also drops any pending ID on this
		// reference. other must be the same closed type.
		public virtual void Copy(object other)
		{
			var typedOther = other as ObjectReference<TObjectType, TListType>;
			ReferencedObject = typedOther.ReferencedObject;
		}
		
		// Orders references by the objects they point to, using the default comparer for
		// TObjectType; obj must be a reference of the same closed type.
		public int CompareTo(object obj)
		{
			var typedOther = obj as ObjectReference<TObjectType, TListType>;
			return Comparer<TObjectType>.Default.Compare(this.ReferencedObject, typedOther.ReferencedObject);
		}
		#region IObjectReference<TListType> Members

		TListType IObjectReference<TListType>.ReferencedObject
		{
			get { return ReferencedObject; }
			set { ReferencedObject = value as TObjectType; }
		}

		#endregion
	}
	/// <summary>
	/// Shorthand for the common case where the referenced type is also the list element type.
	/// </summary>
	public class ObjectReference<TObjectType> : ObjectReference<TObjectType, TObjectType> 
		where TObjectType : class, IDataItem
	{
		public ObjectReference() : base()
		{
		}
		public ObjectReference(TObjectType referencedObject) : base(referencedObject)
		{
		}
	}

}
