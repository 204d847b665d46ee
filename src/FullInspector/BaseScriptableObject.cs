/*
 * Fixes FullSerializerSerializer as the serializer for scriptable objects derived from this base.
 */
using UnityEngine;

namespace FullInspector {
    public abstract class BaseScriptableObject : BaseScriptableObject<FullSerializerSerializer> {
    }
}
