// Stand-in for NGUI: EventDelegate, a call kept in a list such as a button's onClick or a tween's onFinished. It is
// built from a Callback delegate or from a behaviour and the name of one of its methods (called through reflection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    private const BindingFlags MethodFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // Serialised as a scene would hold it, so that a clone of a button keeps its (target, method) handlers, with the
    // target remapped into the clone when it lies inside the cloned hierarchy.
    [SerializeField] private MonoBehaviour mTarget;
    [SerializeField] private string mMethodName;
    [NonSerialized] private Callback mCallback;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        mCallback = call;
        // A method of a behaviour (a lambda that captures only "this" is one too) is also kept by name, as the
        // serialised form a clone gets; other delegates (closures) live only as the delegate.
        MonoBehaviour owner = call == null ? null : call.Target as MonoBehaviour;
        if (!ReferenceEquals(owner, null) && call.Method.GetParameters().Length == 0 && call.Method.DeclaringType.IsInstanceOfType(owner))
        {
            mTarget = owner;
            mMethodName = call.Method.Name;
        }
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    /// <summary>Calls the delegate, or the named method of the target; false when there is nothing (alive) to call.
    /// A named method that returns IEnumerator runs as a coroutine of its target.</summary>
    public bool Execute()
    {
        if (mCallback != null)
        {
            UnityEngine.Object owner = mCallback.Target as UnityEngine.Object;
            if (!ReferenceEquals(owner, null) && owner == null) return false;
            mCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        MethodInfo method = FindMethod(mTarget.GetType(), mMethodName);
        if (method == null)
        {
            Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
            return false;
        }
        object result;
        try
        {
            result = method.Invoke(mTarget, null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            throw;
        }
        IEnumerator routine = result as IEnumerator;
        if (routine != null) mTarget.StartCoroutine(routine);
        return true;
    }

    private static MethodInfo FindMethod(Type type, string name)
    {
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(MethodFlags | BindingFlags.DeclaredOnly))
            {
                if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition) return m;
            }
        }
        return null;
    }

    private bool Matches(Callback call)
    {
        if (call == null) return false;
        if (mCallback != null) return mCallback.Equals(call);
        return !ReferenceEquals(mTarget, null) && ReferenceEquals(mTarget, call.Target) && mMethodName == call.Method.Name;
    }

    // Lists ------------------------------------------------------------------------------------------------------

    /// <summary>Runs every delegate of the list, in order. The list may change while it runs (a handler may clear
    /// it); the delegates it held when the run began are the ones called.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray())
        {
            if (d != null) d.Execute();
        }
    }

    /// <summary>Adds the callback to the list unless the list already holds it; returns the list's delegate.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            Debug.LogWarning("Attempting to add a callback to a list that's null");
            return null;
        }
        foreach (EventDelegate d in list)
        {
            if (d != null && d.Matches(callback)) return d;
        }
        EventDelegate added = new EventDelegate(callback);
        list.Add(added);
        return added;
    }
}
