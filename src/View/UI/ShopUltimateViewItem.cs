using Data;
using UnityEngine;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// A shop offer: name, picture, price, what the player already has of it, and why it is
    /// locked if it is. A tap on it buys it.
    /// </summary>
    public class ShopUltimateViewItem : UIBaseViewListItem
    {
        /// <summary>
        /// Why a shop item cannot be bought yet. Values from 4 up stand for the sport club expand
        /// stage the item needs, plus 4.
        /// </summary>
        public enum LockType
        {
            None,
            Level,
            Time,
            GymSize,
        }

        private LockType _lockType = LockType.None;

        public string title
        {
            set { genericView.SetText("title", value); }
        }

        public Sprite icon
        {
            set { genericView.SetSprite("icon", value); }
        }

        public Cost price
        {
            set { genericView.GetComponent<CostViewSubList>("price").mediator.SetView(value, null); }
        }

        /// <summary>
        /// A price shown as text (a store price of a bank offer).
        /// </summary>
        public string priceText
        {
            set { genericView.SetText("priceText", value); }
        }

        /// <summary>
        /// Amount owned or in stock, as the shop words it.
        /// </summary>
        public string info
        {
            set { genericView.SetText("info", value); }
        }

        public bool owned
        {
            set { genericView.SetActive("ownedIcon", value); }
        }

        public LockType lockType
        {
            get { return _lockType; }
            set
            {
                _lockType = value;
                genericView.SetActive("locked", value != LockType.None);
            }
        }

        /// <summary>
        /// The reason the item is locked, as the player reads it.
        /// </summary>
        public string lockText
        {
            set { genericView.GetComponent<UIGenericView>("locked").SetText("lockText", value); }
        }
    }
}
