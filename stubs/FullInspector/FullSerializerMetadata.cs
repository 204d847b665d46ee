// Stand-in for Full Inspector: FullSerializerMetadata, the provider entry that names Full Serializer
// (FullSerializerSerializer) as a loaded serializer; fiLoadedSerializers hands out its type.

namespace FullInspector.Serializers.FullSerializer
{
    public class FullSerializerMetadata
    {
    }
}
