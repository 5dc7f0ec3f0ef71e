using UnityEngine.UI;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Asks the player to rate the game or to write to the makers.
    /// </summary>
    public class RateUsView : UIBaseView
    {
        public Button btnRateUs
        {
            get { return genericView.GetComponent<Button>("btnRateUs"); }
        }

        public Button btnMailTo
        {
            get { return genericView.GetComponent<Button>("btnMailTo"); }
        }

        private void Awake()
        {
            BindCloseButton();
            genericView.SetText("message", Data.Loc.Get("rateUsMessage"));
        }
    }
}
