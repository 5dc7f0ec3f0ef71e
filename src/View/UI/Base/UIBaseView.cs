using System;
using UnityEngine;
using UnityEngine.Events;

namespace View.UI.Base
{
    /// <summary>
    /// A window. Show and Hide go through the window manager once the window is registered there
    /// (it keeps one window open at a time), otherwise the window switches itself.
    /// </summary>
    public class UIBaseView : UIGenericMonoBehaviour
    {
        public delegate void OnClaimClick_Delegate(View.UI.DailyQuestViewItem item);
        public delegate void OnLiveUpdate_Delegate();

        public bool isModal;
        public bool hideOverhead;

        /// <summary>
        /// False while a tutorial step owns the input: the window's button callbacks are dropped.
        /// </summary>
        [HideInInspector] public bool enableProcessButtonHandles = true;

        public UnityEvent OnShowHandler = new UnityEvent();
        public UnityEvent OnHideHandler = new UnityEvent();

        [HideInInspector] public Action OnShow_Callback;
        [HideInInspector] public Action OnHide_Callback;
        [HideInInspector] public Action OnUpdateContentOnShow_Callback;
        [HideInInspector] public Action OnClosedByUserClick_Callback;
        /// <summary>
        /// Raised by a tap on the window's building in the city.
        /// </summary>
        [HideInInspector] public Action onShowByCityClick;

        /// <summary>
        /// Set by the window manager when the window is registered.
        /// </summary>
        [HideInInspector] public Action OnShow_WndManager;
        [HideInInspector] public Action OnHide_WndManager;

        public bool isVisible
        {
            get { return gameObject.activeSelf; }
        }

        public void Show()
        {
            if (OnShow_WndManager != null)
                OnShow_WndManager();
            else
                ShowHideInternal(true);
        }

        public void Hide()
        {
            if (OnHide_WndManager != null)
                OnHide_WndManager();
            else
                ShowHideInternal(false);
        }

        public void HideByUserClick()
        {
            if (OnClosedByUserClick_Callback != null)
                OnClosedByUserClick_Callback();
            Hide();
        }

        /// <summary>
        /// Switches the window itself; does nothing when it already is in that state. Showing fills
        /// the content before the show callbacks run.
        /// </summary>
        public void ShowHideInternal(bool show)
        {
            if (gameObject.activeSelf == show)
                return;

            gameObject.SetActive(show);
            if (show)
            {
                if (OnUpdateContentOnShow_Callback != null)
                    OnUpdateContentOnShow_Callback();
                if (OnShow_Callback != null)
                    OnShow_Callback();
                OnShowHandler.Invoke();
            }
            else
            {
                if (OnHide_Callback != null)
                    OnHide_Callback();
                OnHideHandler.Invoke();
            }
        }

        protected void BindCloseButton()
        {
            genericView.SetButtonCallback("btnClose", HideByUserClick);
        }
    }
}
