/*
 * Base data item with an ID, a Name and a Description, each kept in a private field that is read
 * and written only through its static PropertyUpdatePropertyData descriptor. The non-generic
 * subclass fixes the owner type to object.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlviVik.XAMLUtilities
{
	public class BaseDataObject<TOwnerType> : BaseOwnedObject<TOwnerType>, INamedObject, IDataItem
		where TOwnerType : class
	{
		/// <summary>
		/// The descriptors are looked up by the closed generic type, and static fields are separate
		/// per closed type, so each TOwnerType gets its own set.
		/// </summary>
		public static PropertyUpdatePropertyData IDProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(BaseDataObject<TOwnerType>), "ID");
		public static PropertyUpdatePropertyData NameProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(BaseDataObject<TOwnerType>), "Name");
		public static PropertyUpdatePropertyData DescriptionProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(BaseDataObject<TOwnerType>), "Description");
		
		private string _ID;
		
		[Serialize]
		public string ID
		{
			get { return IDProperty.GetPropertyValue(this, ref _ID); }
			set { IDProperty.UpdatePropertyValue(this, ref _ID, value); }
		}

		private string _Name;
		
		/// <summary>
		/// Name is marked for the header, body and information serialization modes, while ID and
		/// Description use the attribute's defaults.
		/// </summary>
		[Serialize(Modes = SerializationMode.HandleHeader | SerializationMode.HandleBody | SerializationMode.Information)]
		public string Name
		{
			get { return NameProperty.GetPropertyValue(this, ref _Name); }
			set { NameProperty.UpdatePropertyValue(this, ref _Name, value); }
		}

		private string _Description;
		
		[Serialize]
		public string Description
		{
			get { return DescriptionProperty.GetPropertyValue(this, ref _Description); }
			set { DescriptionProperty.UpdatePropertyValue(this, ref _Description, value); }
		}
		
	}
	
	public class BaseDataObject : BaseDataObject<object>
	{
	}

}
