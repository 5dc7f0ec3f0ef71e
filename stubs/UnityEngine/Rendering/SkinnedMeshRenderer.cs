// Stand-in for UnityEngine.SkinnedMeshRenderer (Unity engine), for building and running off-engine.
using System;

namespace UnityEngine
{
    // Draws a skinned mesh; its bounds are given in the object's local space.
    public class SkinnedMeshRenderer : Renderer
    {
        Mesh m_Mesh;
        Bounds m_LocalBounds;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        public Bounds localBounds
        {
            get { return m_LocalBounds; }
            set { m_LocalBounds = value; }
        }

        // The box around the eight corners of localBounds carried into world space.
        internal override Bounds GetWorldBounds()
        {
            var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            var center = m_LocalBounds.center;
            var extents = m_LocalBounds.extents;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3(
                    center.x + ((i & 1) == 0 ? -extents.x : extents.x),
                    center.y + ((i & 2) == 0 ? -extents.y : extents.y),
                    center.z + ((i & 4) == 0 ? -extents.z : extents.z));
                var world = transform.TransformPoint(corner);
                min = new Vector3(Math.Min(min.x, world.x), Math.Min(min.y, world.y), Math.Min(min.z, world.z));
                max = new Vector3(Math.Max(max.x, world.x), Math.Max(max.y, world.y), Math.Max(max.z, world.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }
}
