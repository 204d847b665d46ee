// Stand-in for Full Inspector: fiILoadedSerializers, the interface through which Full Inspector learns which
// serializer providers are loaded (implemented by the first commit's fiLoadedSerializers).
using System;

namespace FullInspector.Internal
{
    public interface fiILoadedSerializers
    {
        Type DefaultSerializerProvider { get; }
        Type[] AllLoadedSerializerProviders { get; }
    }
}
