// Stand-in for UnityEngine.MaterialPropertyBlock (Unity engine), for building and running off-engine.
using System.Collections.Generic;

namespace UnityEngine
{
    // Per-renderer material values by property name; a renderer takes a copy of the block it is given.
    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetTexture(string name, Texture value)
        {
            values[name] = value;
        }

        public void Clear()
        {
            values.Clear();
        }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            values.Clear();
            foreach (var pair in other.values)
            {
                values[pair.Key] = pair.Value;
            }
        }
    }
}
