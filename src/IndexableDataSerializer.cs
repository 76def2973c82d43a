/*
 * Serializes indexable items in two places. The header pass writes the item into the current
 * stream. For the outermost indexable it then writes the full body in a nested session, to a
 * stream named after the item's ID in a folder named after its type. DoWithCurrentIndexable marks
 * the outermost indexable in the shared context so nested ones link to it through OwningIndexable,
 * and it clears the mark afterwards.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace AlviVik.XAMLUtilities
{
    public class IndexableDataSerializer : ContentDataSerializer
    {
        public override void Serialize(XmlWriter writer, object data)
        {
            DoWithCurrentIndexable(data, () =>
            {
                BaseSerialize(writer, data);

                // Mode must equal HandleHeader exactly, not merely contain it. Only the outermost
                // indexable starts a body write; nested indexables are written inside that body.
                if (DataSerializer.CurrentContext.Mode == SerializationMode.HandleHeader && DataSerializer.CurrentContext.CurrentIndexable == data)
                {
                    // No body is written when the body isn't loaded and the data isn't official.
                    if (DataSerializer.CurrentContext.CurrentIndexable.IsBodyLoaded || DataSerializer.CurrentContext.UseOfficial)
                    {
                        // The mode and stream name are changed on the clone, so the outer context
                        // keeps its own values.
                        var newContext = DataSerializer.CurrentContext.Clone();
                        Action writeBody = () =>
                        {
                            var dataItem = DataSerializer.CurrentContext.CurrentIndexable as IDataItem;
                            DataSerializer.CurrentContext.Mode = SerializationMode.HandleBody;
                            DataSerializer.CurrentContext.StreamName = dataItem.GetType().Name;
                            using (XmlWriter bodyWriter = (DataSerializer.CurrentContext.OpenWrite(dataItem.ID).OpenWriteXml(DataSerializer.CurrentContext.UseText)))
                            {
                                // WriteXmlType opens the root element, and the body content and
                                // closing tag are written only if it did.
                                if (DataSerializer.WriteXmlType(bodyWriter, data, null, null))
                                {
                                    BaseSerialize(bodyWriter, data);
                                    bodyWriter.WriteEndElement();
                                }
                            }
                        };
                        DataSerializer.ExecuteSerializationSession(newContext, writeBody);
                    }
                }
            });
        }

        private void BaseSerialize(XmlWriter bodyWriter, object data)
        {
            base.Serialize(bodyWriter, data);
        }

        private static void DoWithCurrentIndexable(object data, Action action)
        {
            var indexable = data as IIndexable;
            bool isCurrentIndexable = false;
            // Only the first indexable reached claims the slot, so only that one clears it in
            // finally, even when the action throws.
            if (DataSerializer.CurrentContext.CurrentIndexable == null)
            {
                DataSerializer.CurrentContext.CurrentIndexable = indexable;
                isCurrentIndexable = true;
            }
            // The outermost indexable ends up as its own owner.
            indexable.OwningIndexable = DataSerializer.CurrentContext.CurrentIndexable;
            try
            {
                action();
            }
            finally
            {
                if (isCurrentIndexable)
                {
                    DataSerializer.CurrentContext.CurrentIndexable = null;
                }
            }
        }

        private void BaseDeserialize(XPathNavigator reader, object data)
        {
            base.Deserialize(reader, data);
        }

        public override void Deserialize(XPathNavigator reader, object data)
        {
            IIndexable indexable = data as IIndexable;

            // Reading in body mode marks the body as loaded, which later allows the header pass to
            // write the body out again.
            if (DataSerializer.CurrentContext.IsModeActive(SerializationMode.HandleBody))
            {
                indexable.IsBodyLoaded = true;
            }

            DoWithCurrentIndexable(data, () =>
            {
                BaseDeserialize(reader, data);
            });
        }
    }
}
