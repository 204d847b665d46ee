using UnityEngine;

/// <summary>
/// Small hierarchy helpers shared by the menus.
/// </summary>
public static class Generic
{
    /// <summary>
    /// Destroys every child object of the transform. The children leave it at once, so that new
    /// children added this frame under the same names (a menu bar's buttons) are not taken for them.
    /// </summary>
    public static void DestroyChildren(Transform lParent)
    {
        for (int i = lParent.childCount - 1; i >= 0; i--)
        {
            Transform lChild = lParent.GetChild(i);
            lChild.parent = null;
            Object.Destroy(lChild.gameObject);
        }
    }

    /// <summary>Moves the object under the new parent, keeping its local position, rotation and scale.</summary>
    public static void ObjectAttach(Transform lChild, Transform lParent)
    {
        lChild.SetParent(lParent, false);
    }

    /// <summary>Puts the object and all its descendants on the layer.</summary>
    public static void ForceLayer(GameObject lObject, int lLayer)
    {
        lObject.layer = lLayer;
        foreach (Transform lChild in lObject.transform)
        {
            ForceLayer(lChild.gameObject, lLayer);
        }
    }
}
