/*
 * Sets up the friends window through its generic view's named children. The invite and connect
 * buttons get click callbacks and can be shown or hidden. The connect button switches between a
 * plain connect label and a bonus label with a reward count. Label texts are read from Data.Loc by
 * key.
 */
using System;
using UnityEngine.UI;
using View.UI.Base;

namespace View
{
    /// <summary>
    /// Friends window: a row per friend (the premade club first, the add-friend row last), an
    /// invite button, and a connect button that may promise a bonus.
    /// </summary>
    public class FriendsListView : UIBaseViewList<FriendsListItem>
    {
        public bool connectBtnInteractable
        {
            set { genericView.GetComponent<Button>("btnConnect").interactable = value; }
        }

        public string rewardCountTxt
        {
            set { ConnectButton.SetText("rewardCount", value); }
        }

        /// <summary>
        /// The generic view on the btnConnect child; the connect labels and rewardCount are looked
        /// up in it rather than in the window's own view.
        /// </summary>
        private UIGenericView ConnectButton
        {
            get
            {
                genericView.GetComponent<Button>("btnConnect");
                return genericView.GetComponent<UIGenericView>("btnConnect");
            }
        }

        private void Awake()
        {
            BindCloseButton();
        }

        /// <summary>
        /// Each call adds one more listener and removes none, so calling it twice runs the callback
        /// twice per click.
        /// </summary>
        public void AddInviteButtonCallback(Action callback)
        {
            genericView.GetComponent<Button>("btnInvite").onClick.AddListener(() => callback());
        }

        public void AddConnectButtonCallback(Action callback)
        {
            genericView.GetComponent<Button>("btnConnect").onClick.AddListener(() => callback());
        }

        public void UseConnectText()
        {
            ConnectButton.SetText("connectText", Data.Loc.Get("friendsConnect"));
            ConnectButton.SetActive("connectText", true);
            ConnectButton.SetActive("connectWithBonusText", false);
            ConnectButton.SetActive("rewardCount", false);
        }

        /// <summary>
        /// Shows the bonus label and rewardCount together; rewardCountTxt supplies the number, and
        /// UseConnectText hides it again.
        /// </summary>
        public void UseConnectWithBonusText()
        {
            ConnectButton.SetText("connectWithBonusText", Data.Loc.Get("friendsConnectWithBonus"));
            ConnectButton.SetActive("connectText", false);
            ConnectButton.SetActive("connectWithBonusText", true);
            ConnectButton.SetActive("rewardCount", true);
        }

        public void SetInviteButtonActive(bool value)
        {
            genericView.SetActive("btnInvite", value);
        }

        public void SetConnectButtonActive(bool value)
        {
            genericView.SetActive("btnConnect", value);
        }
    }
}
