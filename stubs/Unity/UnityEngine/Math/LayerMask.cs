// Stand-in for UnityEngine.LayerMask (Unity engine): a bit mask of the 32 layers, and the project's layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] layerNames = new string[32];

        private int m_Mask;

        static LayerMask()
        {
            Array.Copy(new[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" }, layerNames, 6);
        }

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        // -1 when no layer has that name.
        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : Array.IndexOf(layerNames, layerName);
        }

        // Stand-in addition: the host names the project's user layers (8..31), as the project settings would.
        public static void SetLayerName(int layer, string layerName)
        {
            layerNames[layer] = layerName;
        }
    }
}
