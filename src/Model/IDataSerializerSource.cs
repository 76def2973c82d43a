/*
 * Contract that supplies a root serializer and the inner serializers for a data type and instance,
 * and says whether default serializers are skipped.
 */
using System;
using System.Collections.Generic;

namespace AlviVik.XAMLUtilities
{
    public interface IDataSerializerSource
    {
        IRootDataSerializer GetRootSerializer(Type dataType, object data);
        IEnumerable<IDataSerializer> GetSerializers(Type dataType, object data);

        bool SkipDefaultSerializers { get; }
    }
}
