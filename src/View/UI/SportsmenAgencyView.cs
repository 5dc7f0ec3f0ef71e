using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// The sport agency window, where sportsmen are bought and sold, with a buy tab and a sell
    /// tab.
    /// </summary>
    public class SportsmenAgencyView : UIBaseView
    {
        private void Awake()
        {
            BindCloseButton();
            genericView.SetButtonCallback("tabBuy", ShowBuyTab);
            genericView.SetButtonCallback("tabSell", ShowSellTab);
        }

        /// <summary>
        /// Opens the window on its buy tab.
        /// </summary>
        public void ShowBuyTab()
        {
            Show();
            SelectTab(true);
        }

        public void ShowSellTab()
        {
            Show();
            SelectTab(false);
        }

        private void SelectTab(bool buy)
        {
            genericView.SetActive("buyPanel", buy);
            genericView.SetActive("sellPanel", !buy);
        }
    }
}
