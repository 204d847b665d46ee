using UnityEngine;

/// <summary>
/// Small hierarchy helpers shared by the menus.
/// </summary>
public static class Generic
{
    /// <summary>Destroys every child object of the transform.</summary>
    public static void DestroyChildren(Transform lParent)
    {
        foreach (Transform lChild in lParent)
        {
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
