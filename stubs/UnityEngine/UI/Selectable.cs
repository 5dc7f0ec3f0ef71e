// Stand-in for UnityEngine.UI.Selectable (Unity engine), for building and running off-engine.
namespace UnityEngine.UI
{
    // Base of the controls the player can use: interactable flag and state tints.
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        bool m_Interactable = true;
        ColorBlock m_Colors = ColorBlock.defaultColorBlock;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public ColorBlock colors
        {
            get { return m_Colors; }
            set { m_Colors = value; }
        }

        // Interactable, and no enabled CanvasGroup above (or on) the object forbids interaction.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
