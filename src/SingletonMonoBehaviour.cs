using UnityEngine;

/// <summary>
/// Base for the scene's single managers and screens. Instance is the object of T that last woke, and is
/// null until one has; subclasses that override Awake call base.Awake() to register.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
    public static T Instance { get; private set; }

    public virtual void Awake()
    {
        Instance = (T)this;
    }
}
