using System;
using UnityEngine;
using UnityEngine.UI;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// The shop: the player's coins and bucks with buttons to get more, and three tabs (items,
    /// coin bank, bucks bank) that share one list of offers, which the shop's presenter fills when
    /// onTabSelected tells it the tab.
    /// </summary>
    public class ShopUltimateView : UIBaseView
    {
        public enum Tab
        {
            Items,
            BankCoins,
            BankBucks
        }

        [HideInInspector] public Action OnAddCoins;
        [HideInInspector] public Action OnAddFitBucks;

        public event Action<Tab> onTabSelected;

        /// <summary>
        /// Offer prefab; none makes each offer in code.
        /// </summary>
        public GameObject itemPrefab;

        private UIViewSubList<ShopUltimateViewItem> _list;
        private Tab _currentTab = Tab.Items;

        public UIViewSubList<ShopUltimateViewItem> list
        {
            get
            {
                if (_list == null)
                    _list = UIViewSubListFactory<UIViewSubList<ShopUltimateViewItem>, ShopUltimateViewItem>.CreateUiList(genericView.GetTransform("items"), itemPrefab);
                return _list;
            }
        }

        public Tab currentTab
        {
            get { return _currentTab; }
        }

        public int coins
        {
            set { genericView.SetText("coins", value.ToString()); }
        }

        public int bucks
        {
            set { genericView.SetText("bucks", value.ToString()); }
        }

        private void Awake()
        {
            BindCloseButton();
            genericView.SetButtonCallback("btnAddCoins", () => { if (OnAddCoins != null) OnAddCoins(); });
            genericView.SetButtonCallback("btnAddFitBucks", () => { if (OnAddFitBucks != null) OnAddFitBucks(); });
            genericView.SetButtonCallback("tabItems", ShowItems);
            genericView.SetButtonCallback("tabBankCoins", ShowBankCoins);
            genericView.SetButtonCallback("tabBankBucks", ShowBankBucks);
        }

        public void ShowItems()
        {
            SelectTab(Tab.Items);
        }

        public void ShowBankCoins()
        {
            SelectTab(Tab.BankCoins);
        }

        public void ShowBankBucks()
        {
            SelectTab(Tab.BankBucks);
        }

        /// <summary>
        /// While locked (a tutorial step points at an offer) the tabs cannot be changed.
        /// </summary>
        public void LockItemsScrolling(bool locked)
        {
            genericView.GetComponent<Button>("tabItems").interactable = !locked;
            genericView.GetComponent<Button>("tabBankCoins").interactable = !locked;
            genericView.GetComponent<Button>("tabBankBucks").interactable = !locked;
        }

        private void SelectTab(Tab tab)
        {
            _currentTab = tab;
            genericView.SetText("tabTitle", Data.Loc.Get("shopTab" + tab));
            if (onTabSelected != null)
                onTabSelected(tab);
        }
    }
}
