// Stand-in for Full Inspector: FullSerializerSerializer, the serializer Full Inspector's bases bind to. It turns a
// value of a given storage type into JSON text and back, handing the work on to System.Text.Json (public fields and
// properties, as Full Serializer writes them).
using System;
using System.Text.Json;

namespace FullInspector
{
    public class FullSerializerSerializer
    {
        private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };

        public string Serialize(Type storageType, object value)
        {
            return JsonSerializer.Serialize(value, storageType, s_Options);
        }

        public object Deserialize(Type storageType, string serializedState)
        {
            return JsonSerializer.Deserialize(serializedState, storageType, s_Options);
        }
    }
}
