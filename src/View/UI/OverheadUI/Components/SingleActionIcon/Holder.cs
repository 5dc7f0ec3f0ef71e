using System;

namespace View.UI.OverheadUI.Components.SingleActionIcon
{
    /// <summary>
    /// An inspector-set holder of a single action icon (for buildings: storage, quest boards).
    /// </summary>
    [Serializable]
    public class Holder : OverheadIconInstanceHolder<global::View.UI.OverheadUI.SingleActionIcon>
    {
    }
}
