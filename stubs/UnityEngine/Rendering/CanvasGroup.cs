// Stand-in for UnityEngine.CanvasGroup (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // Fade and input switches for a UI subtree; Selectables below a non-interactable group cannot be used.
    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        bool m_Interactable = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }
}
