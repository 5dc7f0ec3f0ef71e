/*
 * Returns the world position given at construction on every call; only enabled can change later,
 * so an icon using it stays put but can be hidden.
 */
using UnityEngine;

namespace View.UI.OverheadUI
{
    /// <summary>
    /// A position taken once and kept.
    /// </summary>
    public class FixedWorldPositionProvider : IWorldPositionProvider
    {
        readonly Vector3 position;

        public FixedWorldPositionProvider(Vector3 position, bool enabled = true)
        {
            this.position = position;
            this.enabled = enabled;
        }

        public bool enabled { get; set; }

        public Vector3 GetWorldPosition()
        {
            return position;
        }
    }
}
