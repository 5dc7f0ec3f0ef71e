// Stand-in for UnityEngine.Renderer (Unity engine), for building and running off-engine.
using System;

namespace UnityEngine
{
    // What draws an object: its material, per-renderer values and world-space bounds.
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_SharedMaterial;
        [NonSerialized] MaterialPropertyBlock properties;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; }
        }

        // Axis-aligned world bounds; a renderer without geometry is a point at its position.
        public Bounds bounds
        {
            get { return GetWorldBounds(); }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                this.properties = null;
                return;
            }
            if (this.properties == null)
            {
                this.properties = new MaterialPropertyBlock();
            }
            this.properties.CopyFrom(properties);
        }

        internal virtual Bounds GetWorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }
    }
}
