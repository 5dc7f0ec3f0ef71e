using UnityEngine;

namespace View.Actions
{
    /// <summary>
    /// Remembers the parent the object first had (when it woke, or else when it was first switched
    /// off) so that ResetParent can put it back after it was lent to another object, as selection
    /// cursors are lent to the selected character.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Actions/Remember Parent")]
    public class RememberParent : MonoBehaviour
    {
        Transform rememberedParent;
        bool remembered;

        void Awake()
        {
            Remember();
        }

        void OnDisable()
        {
            Remember();
        }

        public void ResetParent(bool worldPositionStays)
        {
            Remember();
            if (remembered && transform.parent != rememberedParent)
            {
                transform.SetParent(rememberedParent, worldPositionStays);
            }
        }

        void Remember()
        {
            if (!remembered && transform.parent != null)
            {
                rememberedParent = transform.parent;
                remembered = true;
            }
        }
    }
}
