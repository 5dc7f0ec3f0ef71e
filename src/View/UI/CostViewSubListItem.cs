using Data.PlayerProfile;
using UnityEngine;
using UnityEngine.EventSystems;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// One line of a cost: icon and "have/need" (or a plain amount). Pressing a resource line asks
    /// for its hint; letting go hides it.
    /// </summary>
    public class CostViewSubListItem : UIBaseViewListItem, IPointerDownHandler, IPointerUpHandler
    {
        [HideInInspector] public ResourceType resource = ResourceType.None;

        [HideInInspector] public CostViewSubList owner;

        public Sprite icon
        {
            set { genericView.SetSprite("icon", value); }
        }

        public string countText
        {
            set { genericView.SetText("count", value); }
        }

        /// <summary>
        /// Marks a line the player cannot pay yet.
        /// </summary>
        public bool lacking
        {
            set { genericView.SetActive("lacking", value); }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (owner != null && resource != ResourceType.None)
                owner.RequestHint(this);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (owner != null && resource != ResourceType.None)
                owner.RequestHideHint();
        }
    }
}
