/*
 * Abstract base for user data items owned by a model root. It holds an ID, a Name and an
 * IsOfficial flag backed by property descriptors. Export and body loading are passed on to the
 * owning root, and copying keeps index membership out. Serialization uses only the indexable
 * serializer and skips the default serializers.
 */
using System;
using System.Xml.Serialization;

namespace AlviVik.XAMLUtilities
{
	[DataSerializer(null, new Type[] { typeof(IndexableDataSerializer) }, SkipDefaultSerializers = true)]
	public abstract class BaseUserDataObject<TModelRootType> : BaseOwnedObject<TModelRootType>, INamedObject, IDataItem, IStoredModelObject, IExportable, IIndexable, ICopyable where TModelRootType : ModelRoot, new()
	{
		public static PropertyUpdatePropertyData IDProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(BaseUserDataObject<TModelRootType>), "ID");
		public static PropertyUpdatePropertyData NameProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(BaseUserDataObject<TModelRootType>), "Name");
		public static PropertyUpdatePropertyData IsOfficialProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(BaseUserDataObject<TModelRootType>), "IsOfficial");
		
		private string _ID;

		[Serialize]
		public string ID
		{
			get { return IDProperty.GetPropertyValue(this, ref _ID); }
			set { IDProperty.UpdatePropertyValue(this, ref _ID, value); }
		}

		private string _Name;

		[Serialize(Modes = SerializationMode.HandleHeader)]
		public string Name
		{
			get { return NameProperty.GetPropertyValue(this, ref _Name); }
			set { NameProperty.UpdatePropertyValue(this, ref _Name, value); }
		}

		private bool _IsOfficial;

		[CallOnChangedMethod]
		public bool IsOfficial
		{
			get { return IsOfficialProperty.GetPropertyValue(this, ref _IsOfficial); }
			set { IsOfficialProperty.UpdatePropertyValue(this, ref _IsOfficial, value); }
		}

		// Empty hook tied to IsOfficial through the attribute above; subclasses override it to
		// react to the flag.
		public virtual void OnIsOfficialChanged()
		{ }

		// Takes the other object's owner only when this one has none, then copies the remaining
		// properties but leaves out OwningIndexable, so the copy keeps its own index link. other
		// must be a BaseUserDataObject with the same root type.
		public virtual void Copy(object other)
		{
			var typedOther = other as BaseUserDataObject<TModelRootType>;
			if (Owner == null)
				Owner = typedOther.Owner;
			this.CopyProperties(other, "OwningIndexable");
		}

		public void Export(string filename)
		{
			Owner.Export(this, filename);
		}
		
		#region IExportable implementation
		public abstract string DefaultExtension { get; }

		// The suggested export file name is simply the object's Name.
		public string DefaultFilename { get { return Name; } }
		#endregion

		#region IStoredModelObject Members

		// Asks the owning root to load the body only while IsBodyLoaded is false; this method
		// never sets the flag itself.
		public void EnsureBody()
		{
			if (!IsBodyLoaded)
			{
				Owner.LoadBody(this);
			}
		}
		
		public bool IsBodyLoaded { get; set; }

		#endregion

		#region IIndexable Members

		public IIndexable OwningIndexable { get; set; }
		
		#endregion

	}

}
