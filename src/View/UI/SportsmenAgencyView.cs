using System;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// The sport agency window, where sportsmen are bought and sold, with a buy tab and a sell
    /// tab: a row per sportsman type with its price (and on the sell tab how many the club has);
    /// choosing a row buys or sells one.
    /// </summary>
    public class SportsmenAgencyView : UIBaseViewList<SportsmenViewItem>
    {
        public Action onTabSelected;

        public bool isBuyTab { get; private set; }

        public string sportsmenCount
        {
            set { genericView.SetText("sportsmenCount", value); }
        }

        private void Awake()
        {
            BindCloseButton();
            genericView.SetButtonCallback("tabBuy", ShowBuyTab);
            genericView.SetButtonCallback("tabSell", ShowSellTab);
            SelectTab(true);
        }

        /// <summary>
        /// Opens the window on its buy tab.
        /// </summary>
        public void ShowBuyTab()
        {
            SelectTab(true);
            Show();
        }

        public void ShowSellTab()
        {
            SelectTab(false);
            Show();
        }

        private void SelectTab(bool buy)
        {
            isBuyTab = buy;
            genericView.SetActive("buyPanel", buy);
            genericView.SetActive("sellPanel", !buy);
            if (onTabSelected != null)
                onTabSelected();
        }
    }
}
