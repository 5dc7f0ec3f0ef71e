/*
 * Tracks a set of UI windows keyed by WindowTypes and keeps at most one of them shown at a time.
 * Views are registered through AddWindow, which wires their own show and hide callbacks back into
 * Show and ShowDefault, so opening or closing a view from anywhere goes through one path. That
 * path sets the HUD modal flags, the overhead canvas, the GUI root's render mode and the main
 * camera's window flag to match the current type, then raises the open or close events. SetGuiRoot
 * or the constructor must supply the GUIRoot before the first Show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using View.CameraHelpers;
using View.UI.Base;
using View.UI.HUD;

namespace View.UI
{
    public class WindowManager
    {
        /// <summary>
        /// Registered views by type; Add throws if the same type is registered twice.
        /// </summary>
        private Dictionary<WindowTypes, UIBaseView> wnds = new Dictionary<WindowTypes, UIBaseView>();
        private WindowTypes curType = WindowTypes.None;
        private Canvas _overheadUICanvas;
        private HUD.HUD _hud;

        public event OnWindowOpened_Delegate OnWindowOpened_Callback;
        public event OnWindowOpened_Delegate2 OnWindowOpenedEvent;
        public event OnWindowClose_Delegate OnWindowCloseEvent;

        public HUD.HUD hud
        {
            get
            {
                return _hud;
            }
        }

        private GUIRoot gui;

        public bool freeze = false;

        public void SetGuiRoot(GUIRoot gui_)
        {
            this.gui = gui_;
        }
        
        private bool overheadUIOn
        {
            set
            {
                if (_overheadUICanvas != null)
                    _overheadUICanvas.enabled = value;
                else
                    Debug.LogError("OverheadUI not connected to WindowManager");
            }
        }

        public WindowManager(Canvas overheadUICanvas, HUD.HUD hudObj, GUIRoot gui)
        {
            this.gui = gui;
            _overheadUICanvas = overheadUICanvas;
            _hud = hudObj;
        }

        /// <summary>
        /// Activates the object before looking up UIBaseView, and only a view with that component
        /// is registered and wired.
        /// </summary>
        public void AddWindow(WindowTypes id, MonoBehaviour mb)
        {
            GameObject go = mb.gameObject;
            go.SetActive(true);
            UIBaseView baseView = go.GetComponent<UIBaseView>();
            if (baseView != null)
            {
                baseView.OnShow_WndManager = () => { Show(id); };
                baseView.OnHide_WndManager = () => { ShowDefault(); };
                wnds.Add(id, baseView);
            }
            else
            {
                Debug.LogError("WindowManager: object not inherited from UIBaseView");
            }
        }

        private void Hide(WindowTypes id)
        {
            wnds[id].ShowHideInternal(false);
        }
       
        /// <summary>
        /// Set for the duration of Show; a nested Show request made while it is set is logged and
        /// dropped.
        /// </summary>
        private bool recursionShowGuard = false;
        
        public TStates states;

        public struct TStates
        {
            public bool inEditMode { get; set; }
            
            public void Reset()
            {
                inEditMode = false;
            }
        }
        
        /// <summary>
        /// Hides every other registered view and shows the one for id, where None hides all of
        /// them; id must be None or a registered type, otherwise the dictionary lookups throw.
        /// </summary>
        private void Show(WindowTypes id)
        {
            if (recursionShowGuard)
            {
                if (id == WindowTypes.None)
                    Debug.LogFormat("Show/Hide recursion, request to hide windows is ignored! Stack:\n\n.{0}", StackTraceUtility.ExtractStackTrace());
                else
                    Debug.LogWarningFormat("Show/Hide recursion, request to show {0} is ignored! Stack:\n\n.{1}", id, StackTraceUtility.ExtractStackTrace());
                return;
            }
            // In edit mode only PopUp and None requests get through; other requests return before
            // the guard is set, so nothing changes.
            if (states.inEditMode && (id != WindowTypes.PopUp && id != WindowTypes.None))
            {
                return;
            }
            
            recursionShowGuard = true;
            hud.wndMode = (id != WindowTypes.None);

            // Kept because CloseOpened resets curType, and the close event below needs the type
            // that was open.
            var oldType = curType; //запомнили тип ранне открытого окна
            if(curType != WindowTypes.None)            
            {            
                CloseOpened();
            }
            //скрыли все другие окна
            foreach (var w in wnds)
            {
                w.Value.ShowHideInternal(w.Key == id);
            }

            if(id == WindowTypes.None)//окон нет
            {
                hud.modalMode = false;
                hud.modalModeTutorial = false;
                hud.modalModeConfirm = false;
                overheadUIOn = true;
                                
                gui.SetRenderUIOnly(false);
            }
            else//есть окно
            {
                // Confirm-style windows use modalModeConfirm rather than the view's own isModal
                // flag.
                if (id == WindowTypes.PopUp || id == WindowTypes.BuyWithResources)
                {
                    hud.modalModeConfirm = true;
                    hud.modalMode = false;
                }
                else
                {
                    hud.modalMode = wnds[id].isModal;
                    hud.modalModeConfirm = false;
                }
                hud.modalModeTutorial = false;
                // The tutorial message overrides the flags set above, leaving only
                // modalModeTutorial on.
                if (id == WindowTypes.TutorialMsg)
                {
                    hud.modalMode = false;
                    hud.modalModeTutorial = true;
                    hud.modalModeConfirm = false;
                }
                overheadUIOn = !wnds[id].hideOverhead;
                if (OnWindowOpened_Callback != null)
                    OnWindowOpened_Callback(wnds[id].isModal, wnds[id].hideOverhead);
                if (OnWindowOpenedEvent != null)
                    OnWindowOpenedEvent(id, wnds[id]);
                Sound.instance.WindowOpen();
                if (id == WindowTypes.ShopUltimate)
                    gui.SetRenderUIOnly(true);
                else
                    gui.SetRenderUIOnly(false);
            }
            // Must be set before CameraReaction, which reads curType.
            curType = id;
            
            CameraReaction();
            
            // Cleared before the close event so its handlers can open another window.
            recursionShowGuard = false;
            
            if (oldType != WindowTypes.None && id == WindowTypes.None)
            {
                if (OnWindowCloseEvent != null)
                    OnWindowCloseEvent(oldType);
            }
        }

        public WindowTypes GetCurrentType()
        {
            return curType;
        }

        /// <summary>
        /// When freeze is true the windows stay as they are, but the HUD is still refreshed.
        /// </summary>
        public void ShowDefault()
        {
            if (!freeze)
                Show(WindowTypes.None);    

            hud.UpdateHUD();
        }

        /// <summary>
        /// Only resets the type; hiding happens in the loop in Show.
        /// </summary>
        private void CloseOpened()
        {
            curType = WindowTypes.None;
        }

        /// <summary>
        /// Delegates to the view, which is expected to return through its OnHide_WndManager
        /// callback to ShowDefault.
        /// </summary>
        public void CloseCurrentByUserClick()
        {
            if (curType != WindowTypes.None)
            {
                wnds[curType].HideByUserClick();
            }            
        }

        private void CameraReaction()
        {
            CameraController ac = Camera.main.GetComponent<CameraController>();
            if (ac == null)
                return;

            // VisitorQuests and SportsmansList count as no open window for the camera.
            ac.states.windowOpened = curType != WindowTypes.None && curType != WindowTypes.VisitorQuests && curType != WindowTypes.SportsmansList;
        }

        /// <summary>
        /// Passing true turns off button handling on every registered view; false turns it back on.
        /// </summary>
        public void SetIgnoreButtonHandlingMode(bool enabled)
        {
            foreach (var wnd in wnds)
                wnd.Value.enableProcessButtonHandles = !enabled;
        }
    }
}
