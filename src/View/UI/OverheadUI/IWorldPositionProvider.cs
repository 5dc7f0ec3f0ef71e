using UnityEngine;

namespace View.UI.OverheadUI
{
    /// <summary>
    /// Where in the world an overhead icon points; an icon whose provider is disabled is not shown.
    /// </summary>
    public interface IWorldPositionProvider
    {
        Vector3 GetWorldPosition();

        bool enabled { get; set; }
    }
}
