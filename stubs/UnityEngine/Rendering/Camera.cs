// Stand-in for UnityEngine.Camera (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // A view of the world. Off-engine it projects without perspective: the view is ViewHalfHeight world units
    // above and below the camera's axis, as wide as the screen's aspect makes it, and depth is the distance
    // along the camera's forward axis.
    public sealed class Camera : Behaviour
    {
        const float ViewHalfHeight = 5f;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    foreach (var camera in go.GetComponents<Camera>())
                    {
                        if (camera.enabled)
                        {
                            return camera;
                        }
                    }
                }
                return null;
            }
        }

        static float ViewHalfWidth
        {
            get { return Screen.height > 0 ? ViewHalfHeight * Screen.width / Screen.height : ViewHalfHeight; }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = transform.InverseTransformPoint(position);
            return new Vector3(local.x / (2f * ViewHalfWidth) + 0.5f, local.y / (2f * ViewHalfHeight) + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float vx = Screen.width > 0 ? position.x / Screen.width : 0f;
            float vy = Screen.height > 0 ? position.y / Screen.height : 0f;
            var local = new Vector3((vx - 0.5f) * 2f * ViewHalfWidth, (vy - 0.5f) * 2f * ViewHalfHeight, position.z);
            return transform.TransformPoint(local);
        }
    }
}
