// Stand-in for UnityEngine.LayerMask (Unity engine), for building and running off-engine.
using System.Collections.Generic;

namespace UnityEngine
{
    // A bit set of layers (bit n = layer n), with the project's fixed layer names.
    public struct LayerMask
    {
        private static readonly Dictionary<int, string> layerNames = new Dictionary<int, string>
        {
            { 0, "Default" },
            { 1, "TransparentFX" },
            { 2, "Ignore Raycast" },
            { 4, "Water" },
            { 5, "UI" },
            { 8, "Hidden" },
        };

        private int m_Mask;

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        // -1 for a name that is not a layer.
        public static int NameToLayer(string layerName)
        {
            foreach (KeyValuePair<int, string> pair in layerNames)
            {
                if (pair.Value == layerName)
                {
                    return pair.Key;
                }
            }
            return -1;
        }
    }
}
