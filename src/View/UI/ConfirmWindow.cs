using System;
using Data;
using UnityEngine;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// The pop-up message with a confirm button and, when asked for, a cancel button. Each On...
    /// method fills and opens it and forgets the previous callbacks; the caller sets OnConfirm and
    /// OnCancel after it. Either button closes the window before its callback runs.
    /// </summary>
    public class ConfirmWindow : UIBaseView
    {
        [HideInInspector] public Action OnConfirm;
        [HideInInspector] public Action OnCancel;

        private void Awake()
        {
            genericView.SetButtonCallback("btnConfirm", Confirm);
            genericView.SetButtonCallback("btnCancel", Cancel);
            genericView.SetButtonCallback("btnClose", Cancel);
        }

        public void OnCustom(string header, string message, Sprite icon = null, bool withCancel = false, string confirmText = null)
        {
            Open(header, message, withCancel, confirmText);
            genericView.SetActive("icon", icon != null);
            if (icon != null)
                genericView.SetSprite("icon", icon);
        }

        /// <summary>
        /// Tells the player the price that cannot be paid.
        /// </summary>
        public void OnNeedMoney(Cost cost)
        {
            Open(Loc.Get("needMoneyHeader"), Loc.Get("needMoneyMessage"), false, null);
            genericView.SetActive("costView", true);
            genericView.GetComponent<CostViewSubList>("costView").mediator.SetView(cost, null);
        }

        public void OnCantExpandConfirm(int level)
        {
            // No next expansion (level -1): the club is fully expanded.
            Open(Loc.Get("cantExpandHeader"), level < 0 ? Loc.Get("cantExpandFullMessage") : Loc.Get("cantExpandMessage", level), false, null);
        }

        public void OnStorageNotEnough()
        {
            Open(Loc.Get("storageNotEnoughHeader"), Loc.Get("storageNotEnoughMessage"), true, Loc.Get("idUpgrade"));
        }

        public void OnCantAddSportsmen()
        {
            Open(Loc.Get("cantAddSportsmenHeader"), Loc.Get("cantAddSportsmenMessage"), true, Loc.Get("idUpgrade"));
        }

        private void Open(string header, string message, bool withCancel, string confirmText)
        {
            OnConfirm = null;
            OnCancel = null;

            genericView.SetText("header", header);
            genericView.SetText("message", message);
            genericView.GetComponent<UIGenericView>("btnConfirm").SetText("label", string.IsNullOrEmpty(confirmText) ? Loc.Get("idOk") : confirmText);
            genericView.SetActive("btnCancel", withCancel);
            genericView.SetActive("icon", false);
            genericView.SetActive("costView", false);
            Show();
        }

        private void Confirm()
        {
            Action callback = OnConfirm;
            OnConfirm = null;
            OnCancel = null;
            Hide();
            if (callback != null)
                callback();
        }

        private void Cancel()
        {
            Action callback = OnCancel;
            OnConfirm = null;
            OnCancel = null;
            HideByUserClick();
            if (callback != null)
                callback();
        }
    }
}
