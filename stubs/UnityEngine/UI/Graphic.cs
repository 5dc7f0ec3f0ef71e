// Stand-in for UnityEngine.UI.Graphic (Unity engine), for building and running off-engine.
namespace UnityEngine.UI
{
    // Base of the drawn UI elements: a tint and whether pointer raycasts may hit it.
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        Color m_Color = Color.white;
        bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }
    }
}
