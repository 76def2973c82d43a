/*
 * Serializes a reference to another object. With an ID it writes an id attribute and may write the
 * referenced object beneath it; without one it writes the referenced object inline. Reading uses
 * the ID first. It falls back to a child element read into the existing object, or to text matched
 * by name against the reference's choices.
 */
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
            IObjectReference reference = data as IObjectReference;
            if (reference.ReferencedID != null)
            {
                writer.WriteAttributeString("id", reference.ReferencedID);
                Action serializeReferencedObject = () =>
                {
                    DataSerializer.SerializeObject(writer, reference.ReferencedObject, "ReferencedObject", reference.ReferencedObjectType);
                };
                SerializationMode mode = SerializationMode.None;
                // For custom data, the referenced object is written in the current mode unless it
                // implements IDoNotWriteReferenceInformation. Official data, or an object that
                // opts out, is written only as Information when exporting; otherwise only the id
                // attribute is written.
                if (!DataSerializer.CurrentContext.UseOfficial && !(reference.ReferencedObject is IDoNotWriteReferenceInformation))
                {
                    mode = DataSerializer.CurrentContext.Mode;
                }
                else if (DataSerializer.CurrentContext.IsModeActive(SerializationMode.Export))
                {
                    mode = SerializationMode.Information;
                }
                if (mode != SerializationMode.None)
                {
                    // The mode is set on a cloned context inside a nested session, so the outer
                    // session keeps its own mode.
                    var newContext = DataSerializer.CurrentContext.Clone();
                    Action serializeInMode = () =>
                    {
                        DataSerializer.CurrentContext.Mode = mode;
                        serializeReferencedObject();
                    };
                    DataSerializer.ExecuteSerializationSession(newContext, serializeInMode);
                }
            }
            else
            {
                DataSerializer.SerializeObject(writer, reference.ReferencedObject, "ReferencedObject", reference.ReferencedObjectType);
            }
        }

        public void Deserialize(XPathNavigator reader, object data)
        {
            IObjectReference reference = data as IObjectReference;
            object oldRefObject = reference.ReferencedObject;
            string id = reader.GetAttribute("id", string.Empty);
            if (!string.IsNullOrEmpty(id))
            {
                reference.ReferencedID = id;
                // If the reference holds an object once the ID is set, reading stops. Otherwise
                // the ID is cleared and the child content is read instead.
                if (reference.ReferencedObject != null)
                    return;
                reference.ReferencedID = null;
            }
            // Empty reference, do nothing
            if (!reader.MoveToFirstChild())
                return;
            if (reader.NodeType == XPathNodeType.Element)
            {
                // The previous referenced object is passed in as the existing object to read into.
                reference.ReferencedObject = DataSerializer.DeserializeObject(reader, oldRefObject, "ReferencedObject", reference.ReferencedObjectType);
                IOwnedObject ownedObject = reference.ReferencedObject as IOwnedObject;
                if (ownedObject != null)
                {
                    ownedObject.Owner = ModelRoots.GetModelRoot(reference.ModelRootType);
                }
            }
            else if (reader.NodeType == XPathNodeType.Text)
            {
                // Text is treated as a name. A choice with that trimmed name is used if there is
                // one; otherwise a new instance of the referenced type gets that name, provided
                // the type implements INamedObject.
                reference.ReferencedObject = reference.Choices.OfType<INamedObject>().FindByName(reader.Value.Trim());
                if (reference.ReferencedObject == null)
                {
                    var newObject = Activator.CreateInstance(reference.ReferencedObjectType) as INamedObject;
                    if (newObject != null)
                    {
                        newObject.Name = reader.Value.Trim();
                        reference.ReferencedObject = newObject;
                    }
                }
            }
        }
    }
}
