// Stand-in for the Unity engine's LayerMask: layer indices and bit masks from layer names, by a table (a
// stand-in setting holding the project's layer names; Unity's built-in ones by default).
namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>Stand-in setting: the layer names by index; unnamed layers are null.</summary>
        public static readonly string[] LayerNames = new string[32]
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null
        };

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(LayerNames, layerName);
        }

        /// <summary>Names that are no layer add nothing, as in Unity.</summary>
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
