using UnityEngine;
using View.CameraHelpers;

namespace View.Rooms
{
    /// <summary>
    /// While enabled, hides the renderers under its object whenever the object stands between the
    /// main camera and the point the camera looks at (a wall in front of the room); shows them
    /// again otherwise and when disabled.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Rooms/Auto Hider")]
    public class AutoHider : MonoBehaviour
    {
        /// <summary>
        /// Whether the renderers are hidden now.
        /// </summary>
        public bool hidden { get; private set; }

        void LateUpdate()
        {
            Camera camera = Camera.main;
            CameraController cameraController = camera != null ? camera.GetComponent<CameraController>() : null;
            bool hide = false;
            if (cameraController != null)
            {
                Vector3 toObject = transform.position - camera.transform.position;
                Vector3 toLookAt = cameraController.GetLookAtPoint() - camera.transform.position;
                toObject.y = 0f;
                toLookAt.y = 0f;
                hide = Vector3.Dot(toObject, toLookAt) > 0f && toObject.sqrMagnitude < toLookAt.sqrMagnitude;
            }
            SetHidden(hide);
        }

        void OnDisable()
        {
            SetHidden(false);
        }

        void SetHidden(bool hide)
        {
            if (hidden == hide)
            {
                return;
            }
            hidden = hide;
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                renderer.enabled = !hide;
            }
        }
    }
}
