/*
 * Attributes that act as serializer sources for a type, naming a root serializer type and
 * additional serializer types. Each request creates new instances through Activator.
 * SkipDefaultSerializers tells DataSerializer.GetAdditionalSerializers to stop after this source's
 * serializers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Collections.Concurrent;

namespace AlviVik.XAMLUtilities
{
    public abstract class BaseDataSerializerAttribute : Attribute, IDataSerializerSource
    {
        public bool SkipDefaultSerializers { get; set; }
        public abstract IRootDataSerializer GetRootSerializer(Type dataType, object data);
        public abstract IEnumerable<IDataSerializer> GetSerializers(Type dataType, object data);
    }

    public class DataSerializerAttribute : BaseDataSerializerAttribute
    {
        public DataSerializerAttribute(Type rootDataSerializerType, params Type[] additionalSerializerTypes)
        {
            RootDataSerializerType = rootDataSerializerType;
            AdditionalSerializerTypes = additionalSerializerTypes;
        }

        public Type RootDataSerializerType { get; set; }

        public Type[] AdditionalSerializerTypes { get; set; }

        public override IRootDataSerializer GetRootSerializer(Type dataType, object data)
        {
            // Returning null lets DataSerializer go on to the next source or the built-in root
            // serializer. A type that is not an IRootDataSerializer also yields null through the
            // cast.
            if (RootDataSerializerType != null)
                return Activator.CreateInstance(RootDataSerializerType) as IRootDataSerializer;
            return null;
        }

        public override IEnumerable<IDataSerializer> GetSerializers(Type dataType, object data)
        {
            // Lazy Select: every enumeration creates new instances, and each type needs a
            // parameterless constructor.
            return AdditionalSerializerTypes.Select(t => Activator.CreateInstance(t) as IDataSerializer);
        }
    }
}
