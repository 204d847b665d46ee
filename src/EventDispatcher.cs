using UnityEngine;

/// <summary>
/// Scene behaviour base of Singletone&lt;T&gt;.
/// </summary>
public class EventDispatcher : MonoBehaviour
{
}
