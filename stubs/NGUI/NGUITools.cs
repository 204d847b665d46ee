// Stand-in for NGUI: NGUITools, the helper functions the scripts call.
using UnityEngine;

public static class NGUITools
{
    /// <summary>The first component of that type on the object or on one of its ancestors.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T found = t.GetComponent<T>();
            if (found != null) return found;
        }
        return null;
    }
}
