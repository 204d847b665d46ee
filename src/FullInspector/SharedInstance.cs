/*
 * Binds SharedInstance of T to FullSerializerSerializer so that subclasses need only name T.
 */
using UnityEngine;

namespace FullInspector {
    public abstract class SharedInstance<T> : SharedInstance<T, FullSerializerSerializer> {
    }
}
