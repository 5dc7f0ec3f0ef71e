using UnityEngine.UI;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Purchase window for an upgrade paid in coins and resources: what it costs against what the
    /// player has, one header variant for the thing bought ("expandGym", "expandSportsmenLimit",
    /// "expandStorage"), and the buy button ("btnBuy") with the bucks added for what is missing.
    /// </summary>
    public class BuyWithResourcesView : UIBaseView
    {
        private static readonly string[] headerVariants = { "expandGym", "expandSportsmenLimit", "expandStorage" };

        public CostViewSubList costView
        {
            get { return genericView.GetComponent<CostViewSubList>("costView"); }
        }

        public string header
        {
            set { genericView.SetText("header", value); }
        }

        public string actionButtonPrefixText
        {
            set { buyButton.SetText("prefix", value); }
        }

        public int priceTotal
        {
            set { buyButton.SetText("extraPrice", value.ToString()); }
        }

        public bool extraPriceOn
        {
            set
            {
                buyButton.SetActive("extraPrice", value);
                buyButton.SetActive("bucksIcon", value);
            }
        }

        private UIGenericView buyButton
        {
            get
            {
                genericView.GetComponent<Button>("btnBuy");
                return genericView.GetComponent<UIGenericView>("btnBuy");
            }
        }

        private void Awake()
        {
            BindCloseButton();
        }

        /// <summary>
        /// Shows the named header variant alone and returns it, to fill its parts.
        /// </summary>
        public UIGenericView IsolateHeader(string variant)
        {
            foreach (string other in headerVariants)
            {
                if (other != variant)
                    genericView.SetActive(other, false);
            }
            genericView.SetActive(variant, true);
            return genericView.GetComponent<UIGenericView>(variant);
        }
    }
}
