using Data;
using UnityEngine;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// A daily bonus box: closed (with its price once it has to be bought) or open with its
    /// reward. A tap opens or buys it.
    /// </summary>
    public class DailyBonusViewItem : UIBaseViewListItem
    {
        private bool isClosed;
        private bool isPaid;

        public Sprite sprite
        {
            set { genericView.SetSprite("icon", value); }
        }

        public bool closed
        {
            set
            {
                isClosed = value;
                UpdateState();
            }
        }

        public bool paid
        {
            set
            {
                isPaid = value;
                UpdateState();
            }
        }

        public Cost unlockPrice
        {
            set { genericView.GetComponent<CostViewSubList>("unlockPrice").mediator.SetView(value, null); }
        }

        public int count
        {
            set { genericView.SetText("count", "x" + value); }
        }

        private void UpdateState()
        {
            genericView.SetActive("closedBox", isClosed);
            genericView.SetActive("icon", !isClosed);
            genericView.SetActive("count", !isClosed);
            genericView.SetActive("unlockPrice", isClosed && isPaid);
        }
    }
}
