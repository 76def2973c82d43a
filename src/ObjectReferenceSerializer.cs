using System;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace AlviVik.XAMLUtilities
{
    public class ObjectReferenceSerializer : IDataSerializer
    {
        public void Serialize(XmlWriter writer, object data)
        {
            IObjectReference o = data as IObjectReference;
            if (o.ReferencedID != null)
            {
                writer.WriteAttributeString("id", o.ReferencedID);
                Action myAction = () =>
                {
                    DataSerializer.SerializeObject(writer, o.ReferencedObject, "ReferencedObject", o.ReferencedObjectType);
                };
                SerializationMode mode = SerializationMode.None;
                if (!DataSerializer.CurrentContext.UseOfficial && !(o.ReferencedObject is IDoNotWriteReferenceInformation))
                {
                    mode = DataSerializer.CurrentContext.Mode;
                }
                else if (DataSerializer.CurrentContext.IsModeActive(SerializationMode.Export))
                {
                    mode = SerializationMode.Information;
                }
                if (mode != SerializationMode.None)
                {
                    var newContext = DataSerializer.CurrentContext.Clone();
                    Action newAction = () =>
                    {
                        DataSerializer.CurrentContext.Mode = mode;
                        myAction();
                    };
                    DataSerializer.ExecuteSerializationSession(newContext, newAction);
                }
            }
            else
            {
                DataSerializer.SerializeObject(writer, o.ReferencedObject, "ReferencedObject", o.ReferencedObjectType);
            }
        }

        public void Deserialize(XPathNavigator reader, object data)
        {
            IObjectReference o = data as IObjectReference;
            object oldRefObject = o.ReferencedObject;
            string id = reader.GetAttribute("id", string.Empty);
            if (!string.IsNullOrEmpty(id))
            {
                o.ReferencedID = id;
                if (o.ReferencedObject != null)
                    return;
                o.ReferencedID = null;
            }
            // Empty reference, do nothing
            if (!reader.MoveToFirstChild())
                return;
            if (reader.NodeType == XPathNodeType.Element)
            {
                o.ReferencedObject = DataSerializer.DeserializeObject(reader, oldRefObject, "ReferencedObject", o.ReferencedObjectType);
                IOwnedObject owner = o.ReferencedObject as IOwnedObject;
                if (owner != null)
                {
                    owner.Owner = ModelRoots.GetModelRoot(o.ModelRootType);
                }
            }
            else if (reader.NodeType == XPathNodeType.Text)
            {
                o.ReferencedObject = o.Choices.OfType<INamedObject>().FindByName(reader.Value.Trim());
                if (o.ReferencedObject == null)
                {
                    var newObject = Activator.CreateInstance(o.ReferencedObjectType) as INamedObject;
                    if (newObject != null)
                    {
                        newObject.Name = reader.Value.Trim();
                        o.ReferencedObject = newObject;
                    }
                }
            }
        }
    }
}
