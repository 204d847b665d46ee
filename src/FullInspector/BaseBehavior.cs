/*
 * Fixes FullSerializerSerializer as the serializer for behaviours derived from this base.
 */
using UnityEngine;

namespace FullInspector {
    public abstract class BaseBehavior : BaseBehavior<FullSerializerSerializer> {
    }
}
