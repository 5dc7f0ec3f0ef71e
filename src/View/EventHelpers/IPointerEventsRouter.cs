using System;
using UnityEngine.EventSystems;

namespace View.EventHelpers
{
    /// <summary>
    /// Passes the taps on an object (a roof, an expand marker) to code that listens.
    /// </summary>
    public interface IPointerEventsRouter
    {
        event Action<PointerEventData> onPointerClick;
    }
}
