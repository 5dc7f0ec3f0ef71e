using System.Collections.Generic;
using UnityEngine;

namespace View.UI.OverheadUI
{
    /// <summary>
    /// Holds the overhead icons (they are created under it) and refreshes them each frame. Icons
    /// show only while the default display mode is on and the Canvas on this object, if any, is
    /// enabled. Put it on the overhead UI canvas; one is made on first use when the scene has none.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Overhead UI Manager")]
    public class OverheadUIManager : MonoBehaviour
    {
        static OverheadUIManager current;

        readonly List<OverheadIcon> icons = new List<OverheadIcon>();
        bool defaultDisplayModeOn = true;
        Canvas canvas;

        public static OverheadUIManager instance
        {
            get
            {
                if (current == null)
                {
                    current = new GameObject("OverheadUI").AddComponent<OverheadUIManager>();
                }
                return current;
            }
        }

        void Awake()
        {
            current = this;
            canvas = GetComponent<Canvas>();
        }

        void OnDestroy()
        {
            if (current == this)
            {
                current = null;
            }
        }

        /// <summary>
        /// Off hides every icon (while the player edits the club), on shows them again.
        /// </summary>
        public void SetDefaultDisplayMode(bool on)
        {
            defaultDisplayModeOn = on;
            RefreshIcons(0f);
        }

        internal void Register(OverheadIcon icon)
        {
            if (!icons.Contains(icon))
            {
                icons.Add(icon);
            }
        }

        internal static void Unregister(OverheadIcon icon)
        {
            if (current != null)
            {
                current.icons.Remove(icon);
            }
        }

        void LateUpdate()
        {
            RefreshIcons(Time.deltaTime);
        }

        void RefreshIcons(float deltaTime)
        {
            bool show = defaultDisplayModeOn && (canvas == null || canvas.enabled);
            foreach (OverheadIcon icon in icons.ToArray())
            {
                if (icon == null)
                {
                    icons.Remove(icon);
                    continue;
                }
                icon.Refresh(show, deltaTime);
            }
        }
    }
}
