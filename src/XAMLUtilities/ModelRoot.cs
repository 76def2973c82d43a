/*
 * Keeps named, typed in-memory lists of model objects and moves them to and from storage through
 * DataSerializer and the list loaders in its config. Each list sits in a private CachedParsingData
 * keyed by name (the element type's name by default), which GetData creates on first request. The
 * list is filled with official entries and then, for stored model objects, non-official ones. Save
 * writes every cached list back, Export and Import move single objects through XML files, and
 * LoadBody fills in the body of an item. FlushData drops every cache so the next request reloads
 * from storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.Xml.XPath;
using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
	public class ModelRoot:BaseOwnedObject
	{
		private ModelRootConfig config;
		public ModelRootConfig Config
		{
			get
			{
				return config;
			}
			set
			{
				config=value;
				// Setting a config also moves this root under the config's ModelRootOwner.
				Owner=config.ModelRootOwner;
			}
		}
		public static bool PreLoading { get; set; }
		private Dictionary<string,ICachedParsingData> cachedData=new Dictionary<string,ICachedParsingData>
		();

		public ModelRoot()
		{
			Config=DefaultConfig;
		}

		public virtual void Save()
		{
			// Iterates over a copy so that changes to cachedData during saving cannot break the
			// enumeration.
			foreach(KeyValuePair<string,ICachedParsingData> pair in cachedData.ToArray())
			{
				pair.Value.SaveData(pair.Key);
			}
		}

		private CachedParsingData<TElementType> GetParsingData<TElementType>() { return GetParsingData<TElementType>(typeof(TElementType).Name); }
		private CachedParsingData<TElementType> GetParsingData<TElementType>(string name) { return GetParsingData(name, typeof(TElementType)) as CachedParsingData<TElementType>; }
		/// <summary>
		/// On a miss, reflection builds CachedParsingData closed over elementType, passing name to
		/// its constructor. Two names with the same element type therefore get separate caches.
		/// </summary>
		private ICachedParsingData GetParsingData(string name, Type elementType)
		{
			ICachedParsingData retval;
			if(!cachedData.TryGetValue(name, out retval))
			{
				cachedData.Add(name, retval=(Activator.CreateInstance(typeof(CachedParsingData<>).MakeGenericType(elementType), name) as ICachedParsingData));

				// Owner must be set before CachedList is first read, because DeserializeList and
				// SaveData reach Config through Owner.
				retval.Owner=this;
			}
			return retval;
		}

		public ObservableList<TElementType> GetData<TElementType>() { return GetData<TElementType>(typeof(TElementType).Name); }
		public ObservableList<TElementType> GetData<TElementType>(string name)
		{
			return GetParsingData<TElementType>(name).CachedList;
		}

		public IObservableList GetData(string name, Type elementType)
		{
			return GetParsingData(name, elementType).CachedList;
		}

		/// <summary>
		/// Writes one object as text to filename with the ImportExportListLoader. Returns false
		/// only when no cache exists for the type.
		/// </summary>
		public Boolean Export<TTargetType>(TTargetType toexport, String filename) where TTargetType : IStoredModelObject
		{
			CachedParsingData<TTargetType> parsingData=GetParsingData<TTargetType>();
			if(parsingData==null)
				return false;

			DataSerializer.ExecuteSerializationSession(this, Config.ImportExportListLoader, filename, false, SerializationMode.ExportAll, () =>
			{
				DataSerializer.CurrentContext.UseText=true;
				DataSerializer.Serialize(DataSerializer.CurrentContext, toexport, null, typeof(TTargetType));
			});
			return true;
		}

		/// <summary>
		/// The result stays null if the file yields nothing castable to TTargetType, because of the
		/// as cast.
		/// </summary>
		public TTargetType LoadObjectFromXml<TTargetType>(String filename) where TTargetType : class, IStoredModelObject
		{
			CachedParsingData<TTargetType> parsingData=GetParsingData<TTargetType>();
			if(parsingData==null)
				return null;

			TTargetType result=null;
			DataSerializer.ExecuteSerializationSession(this, Config.ImportExportListLoader, filename, false, SerializationMode.ExportAll, () =>
			{
				DataSerializer.CurrentContext.UseText=true;
				XPathNavigator navigator=DataSerializer.OpenForDeserialization(DataSerializer.CurrentContext.ListLoader.LoadDocument(filename));
				result=DataSerializer.DeserializeObject(navigator, null, null, typeof(TTargetType)) as TTargetType;
			});
			return result;
		}

		public TTargetType Import<TTargetType>(String filename) where TTargetType : class, IStoredModelObject, IDataItem, INamedObject
		{
			TTargetType retval=LoadObjectFromXml<TTargetType>(filename);
			if(retval!=null)
			{
				CachedParsingData<TTargetType> data=GetParsingData<TTargetType>();
				if(data!=null)
				{
					TTargetType existing=data.CachedList.FindByID(retval.ID);
					// A null answer cancels and returns null without touching the list. False
					// replaces the item with the same ID, or simply adds when there is no clash,
					// since overrideID starts as false. True gives the import a new GUID so that
					// both copies remain.
					bool? overrideID=false;
					if(existing!=null) overrideID=PromptPopupView.ShowPrompt(string.Format("{0} Import Conflict", typeof(TTargetType).Name), string.Format("The {2} you are trying to import named \"{0}\" has the same ID as \"{1}\".", retval.Name, existing.Name, typeof(TTargetType).Name.ToLower()), string.Format("Import as new custom {0}", typeof(TTargetType).Name.ToLower()), string.Format("Update existing {0}", typeof(TTargetType).Name.ToLower()), "Cancel");
					if(!overrideID.HasValue) return null;
					if(overrideID.HasValue&&!overrideID.Value)
					{
						if(existing!=null) data.CachedList.Remove(existing);
						data.CachedList.Add(retval);
					}
					if(overrideID.HasValue&&overrideID.Value)
					{
						retval.ID=Guid.NewGuid().ToString();
						data.CachedList.Add(retval);
					}
				}
			}
			return retval;
		}

		public virtual IList<Type> GetKnownTypes() { return new List<Type>(); }

		public void FlushData()
		{
			cachedData.Clear();
		}

		/// <summary>
		/// Does nothing unless Config.LoadInitialData is set. The owning indexable is read from the
		/// official source unless it is a stored object marked non-official. Its document is found
		/// at the session's StreamName combined with the item's ID.
		/// </summary>
		public void LoadBody(object owner)
		{
			if(!Config.LoadInitialData)
				return;

			IIndexable reloadableObj;
			bool useOfficial=true;
			reloadableObj=owner as IIndexable;

			IIndexable rootOwner=reloadableObj.OwningIndexable;
			if(rootOwner is IStoredModelObject)
				useOfficial=((IStoredModelObject)rootOwner).IsOfficial;

			if(rootOwner!=null&&!rootOwner.IsBodyLoaded)
			{
				DataSerializer.ExecuteSerializationSession(this, Config.ListLoader, rootOwner.GetType().Name, useOfficial, SerializationMode.HandleBody, () =>
				{
					IDataItem itemDef=(rootOwner as IDataItem);
					XPathNavigator navigator=DataSerializer.CurrentContext.ListLoader.LoadDocument(Path.Combine(DataSerializer.CurrentContext.StreamName, itemDef.ID));
					if(navigator!=null) DataSerializer.DeserializeObject(DataSerializer.OpenForDeserialization(navigator), rootOwner, null, null);
				});
				return;
			}
			// Reached when there is no owning indexable or its body is already loaded. Only this
			// path marks the object itself as loaded.
			reloadableObj.IsBodyLoaded=true;
		}

		/// <summary>
		/// Every ModelRoot made with the parameterless constructor shares this one config instance.
		/// </summary>
		public static ModelRootConfig DefaultConfig=new ModelRootConfig { DataRoot="Data" };

		public static Stopwatch FileReadStopwatch=new Stopwatch();

		/// <summary>
		/// One cached, named list of TElementType. The list is loaded from the owner's ListLoader
		/// and written back by SaveData.
		/// </summary>
		private class CachedParsingData<TElementType>:BaseOwnedObject<ModelRoot>, ICachedParsingData, INamedObject
		{
			private String name;
			public CachedParsingData(string name)
			{
				Name=name;
			}

			public String Name
			{
				get { return name; }
				set { this.UpdatePropertyValue("Name", ref name, value); }
			}

			IObservableList ICachedParsingData.CachedList { get { return CachedList; } }

			#region Property CachedList
			private ObservableList<TElementType> _CachedList;
			public static PropertyUpdatePropertyData CachedListProperty=PropertyUpdateData.GetPropertyUpdateData(typeof(CachedParsingData<TElementType>), "CachedList");
			[Lazy, OwnedList]
			public ObservableList<TElementType> CachedList
			{
				get { return CachedListProperty.GetPropertyValue(this, ref _CachedList); }
				set { CachedListProperty.UpdatePropertyValue(this, ref _CachedList, value); }
			}
			/// <summary>
			/// Items that are IDataItem go into an IndexedObservableList. Official entries come
			/// first and are flagged IsOfficial, then non-official entries are appended. Types that
			/// are not IStoredModelObject get the official entries only.
			/// </summary>
			protected ObservableList<TElementType> CreateCachedList()
			{
				ObservableList<TElementType> retval=new ObservableList<TElementType>();
				if(typeof(IDataItem).IsAssignableFrom(typeof(TElementType)))
					retval=new IndexedObservableList<TElementType>();
				else
					retval=new ObservableList<TElementType>();
				IEnumerable<TElementType> official=DeserializeList(true);
				if(official!=null)
					retval.AddRange(official);
				if(typeof(IStoredModelObject).IsAssignableFrom(typeof(TElementType)))
				{
					IEnumerable<TElementType> loaded;
					foreach(TElementType item in retval)
					{
						IStoredModelObject stored=(IStoredModelObject)item;
						stored.IsOfficial=true;
					}
					loaded=DeserializeList(false);
					if(loaded!=null) retval.AddRange(loaded);
				}
				return retval;
			}
			#endregion
			private IEnumerable<TElementType> DeserializeList(bool useOfficial)
			{
				// With LoadInitialData off, every list starts empty instead of reading from the
				// loader.
				if(!Owner.Config.LoadInitialData)
					return new TElementType[0];
				return Owner.Config.ListLoader.DeserializeList<TElementType>(Owner, Owner.Config.ListLoader, Name, useOfficial, SerializationMode.HandleHeader);
			}

			public void SaveData(string fileName)
			{
				IEnumerable data=CachedList;
				// When initial data was loaded and not everything counts as official, only
				// non-official stored objects are written. For example, 3 official and 2 user
				// entries write 2. A non-stored element type writes nothing at all in that case.
				if(!Owner.Config.TreatAllAsOfficial&&Owner.Config.LoadInitialData)
				{
					if(typeof(IStoredModelObject).IsAssignableFrom(typeof(TElementType)))
					{
						data=data.OfType<IStoredModelObject>().Where(o => !o.IsOfficial);
					}
					else
						return;
				}

				DataSerializer.Serialize(Owner, Owner.Config.ListLoader, fileName, Owner.Config.TreatAllAsOfficial, data, null, null);
			}
		}

		/// <summary>
		/// Gives the root a non-generic view, so caches of different element types can share one
		/// dictionary.
		/// </summary>
		private interface ICachedParsingData:IOwnedObject, INotifyPropertyChanged
		{
			IObservableList CachedList { get; }
			void SaveData(string fileName);
		}
	}
}
