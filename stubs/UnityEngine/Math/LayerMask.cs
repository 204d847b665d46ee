// Stand-in for the Unity engine (UnityEngine): LayerMask, the names of the layers a GameObject can be on.
namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>The layer index of Unity's built-in layer names; -1 for any other name.</summary>
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                default: return -1;
            }
        }
    }
}
