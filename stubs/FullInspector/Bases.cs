// Stand-in for Full Inspector: the generic bases the first commit's pieces bind to a serializer (BaseBehavior<>,
// BaseScriptableObject<>, SharedInstance<,>). They add nothing here: no game class derives them. Full Inspector's
// scriptable-object base derives Unity's ScriptableObject, which nothing else in the game names and the engine
// stand-in does not hold, so here it derives UnityEngine.Object (ScriptableObject's own base).
using UnityEngine;

namespace FullInspector
{
    public abstract class BaseBehavior<TSerializer> : MonoBehaviour
    {
    }

    public abstract class BaseScriptableObject<TSerializer> : Object
    {
    }

    public abstract class SharedInstance<T, TSerializer> : BaseScriptableObject<TSerializer>
    {
    }
}
