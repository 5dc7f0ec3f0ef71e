// Stand-in for UnityEngine.Canvas (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // The root of a UI tree; worldCamera is the camera its elements are seen through.
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        Camera m_WorldCamera;

        public Camera worldCamera
        {
            get { return m_WorldCamera; }
            set { m_WorldCamera = value; }
        }
    }
}
