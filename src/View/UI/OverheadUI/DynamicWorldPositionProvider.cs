using UnityEngine;

namespace View.UI.OverheadUI
{
    /// <summary>
    /// Follows a transform: the position is read each time it is asked for.
    /// </summary>
    public class DynamicWorldPositionProvider : IWorldPositionProvider
    {
        readonly Transform target;

        public DynamicWorldPositionProvider(Transform target, bool enabled = true)
        {
            this.target = target;
            this.enabled = enabled;
        }

        public bool enabled { get; set; }

        public Vector3 GetWorldPosition()
        {
            return target != null ? target.position : Vector3.zero;
        }
    }
}
