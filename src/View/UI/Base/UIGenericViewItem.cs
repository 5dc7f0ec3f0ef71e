/*
 * Keeps at most one listener of its own on the Button on this object. SetButtonCallback first
 * removes the listener added before, and null only clears it; listeners added by others stay.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace View.UI.Base
{
    /// <summary>
    /// A button that holds one callback at a time.
    /// </summary>
    [AddComponentMenu("Kingdom/View/UI/Base/Generic View Item")]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Button))]
    public class UIGenericViewItem : MonoBehaviour
    {
        /// <summary>
        /// The exact delegate added to onClick, kept so that same delegate can be removed later.
        /// </summary>
        private UnityAction buttonCall;

        public void SetButtonCallback(Action callback)
        {
            ResetButtonCallback();
            if (callback == null)
                return;

            // Wrapped because an Action cannot be passed where a UnityAction is expected.
            buttonCall = () => callback();
            GetComponent<Button>().onClick.AddListener(buttonCall);
        }

        public void ResetButtonCallback()
        {
            if (buttonCall == null)
                return;

            GetComponent<Button>().onClick.RemoveListener(buttonCall);
            buttonCall = null;
        }
    }
}
