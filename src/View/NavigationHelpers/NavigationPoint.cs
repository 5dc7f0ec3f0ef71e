using System;
using UnityEngine;

namespace View.NavigationHelpers
{
    /// <summary>
    /// A place and facing to bring a character to. A transition time above 0 blends over that many
    /// seconds, 0 snaps, and below 0 leaves that part unchanged.
    /// </summary>
    [Serializable]
    public struct NavigationPoint
    {
        public Vector3 position;
        public Quaternion rotation;
        public float movementTransitionTime;
        public float rotationTransitionTime;

        public NavigationPoint(Vector3 position, Quaternion rotation, float movementTransitionTime, float rotationTransitionTime)
        {
            this.position = position;
            this.rotation = rotation;
            this.movementTransitionTime = movementTransitionTime;
            this.rotationTransitionTime = rotationTransitionTime;
        }
    }
}
