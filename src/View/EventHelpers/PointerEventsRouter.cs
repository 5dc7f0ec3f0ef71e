using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace View.EventHelpers
{
    /// <summary>
    /// Raises onPointerClick when its object (or a child without its own handler) is tapped.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Event Helpers/Pointer Events Router")]
    public class PointerEventsRouter : MonoBehaviour, IPointerEventsRouter, IPointerClickHandler
    {
        public event Action<PointerEventData> onPointerClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onPointerClick != null)
            {
                onPointerClick(eventData);
            }
        }
    }
}
