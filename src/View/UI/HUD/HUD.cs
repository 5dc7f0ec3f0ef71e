/*
 * Drives the HUD by writing into named children of its generic view: counter setters set text or
 * slider values, and button getters look up the controls on each call. The modal flags, showAll,
 * the room mode and the back action all feed UpdateHUD, which recomputes every button's visibility
 * from scratch, so callers only change a flag and never toggle buttons themselves. Awake wires the
 * button clicks to public Action fields and applies the first state. The window manager then flips
 * the modal flags as windows open and close. Update polls the time-quest getter every frame.
 */
using System;
using UI.HUD.ExerciseSelector;
using UnityEngine;
using UnityEngine.UI;
using View.UI.Base;
using View.UI.HUD.AssistantPanel;
using View.UI.HUD.Skip;
using View.UI.HUD.SportsmanPanel;
using View.UI.HUD.VisitorPanel;

namespace View.UI.HUD
{
    /// <summary>
    /// The heads-up display: currency and level counters, the buttons that open windows, the
    /// panels of the selected character. Which buttons show depends on the room mode, on the
    /// window manager's flags and on ShowAll.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/HUD")]
    public class HUD : UIGenericMonoBehaviour
    {
        /// <summary>
        /// None shows neither room's buttons, Club adds hire assistants, visitor quests and style,
        /// and SportClub adds sportsmen and allows the time-quest marker.
        /// </summary>
        public enum HUDMode
        {
            None,
            Club,
            SportClub
        }

        /// <summary>
        /// Set by the window manager: a window is open.
        /// </summary>
        [HideInInspector] public bool wndMode;

        /// <summary>
        /// These are read inside the click lambdas at click time, so they may be assigned after
        /// Awake, and a click while one is null does nothing.
        /// </summary>
        [HideInInspector] public Action OnAddCoins;
        [HideInInspector] public Action OnAddFitBucks;
        [HideInInspector] public Action OnShowAchievements;

        /// <summary>
        /// Each of these three flags hides the buttons. Their setters call UpdateHUD only when the
        /// value changes.
        /// </summary>
        private bool _modalMode;
        private bool _modalModeTutorial;
        private bool _modalModeConfirm;
        /// <summary>
        /// Starting at None with showAll true, the counters and general buttons show, but no room
        /// button shows until SetHUDMode is called.
        /// </summary>
        private HUDMode mode = HUDMode.None;
        private bool showAll = true;
        /// <summary>
        /// While non-null this makes the back button visible, unless a modal window or a
        /// confirmation is open.
        /// </summary>
        private Action backAction;
        /// <summary>
        /// Polled by Update every frame, so its answer can change without anyone calling into the
        /// HUD.
        /// </summary>
        private Func<bool> timeQuestsActivityGetter;

        /// <summary>
        /// These Enablers are created lazily by their getters on first access and cached here, so
        /// each button has one wrapper.
        /// </summary>
        private Enabler _btnDailyBonus;
        private Enabler _btnDailyQuests;
        private Enabler _btnStorageFake;
        private Enabler _btnAchievementsEnabler;

        void Awake()
        {
            genericView.SetButtonCallback("btnAddCoins", () => { if (OnAddCoins != null) OnAddCoins(); });
            genericView.SetButtonCallback("btnAddFitBucks", () => { if (OnAddFitBucks != null) OnAddFitBucks(); });
            // Reading btnAchievementsEnabler here creates and caches that Enabler before UpdateHUD
            // first writes its turnOn.
            btnAchievementsEnabler.onClick.AddListener(() => { if (OnShowAchievements != null) OnShowAchievements(); });
            genericView.SetButtonCallback("btnBack", () => { if (backAction != null) backAction(); });

            // This places the points at x 0.25 and 0.75 of the screen width, vertically centred.
            SetAnchor(focusPointLeft025, 0.25f);
            SetAnchor(focusPointRight025, 0.75f);

            // The fake storage button and the daily quest hint start hidden until the backpack
            // flight or the hint needs them.
            btnStorageFake.turnOn = false;
            genericView.SetActive("dailyQuestHint", false);
            // The exercise selector starts hidden; it slides in through its Show.
            exerciseSelectorPanel.gameObject.SetActive(false);
            // With the initial fields, this shows the counters and the general buttons, and hides
            // the room buttons and the back button.
            UpdateHUD();
        }

        void Update()
        {
            // Example: in SportClub mode with a getter that returns true, the marker shows, but
            // ShowAll(false) or a switch to Club hides it on the next frame.
            bool timeQuestsOn = showAll && mode == HUDMode.SportClub && timeQuestsActivityGetter != null && timeQuestsActivityGetter();
            // Writing only on a change avoids calling SetActive every frame.
            if (genericView.GetTransform("timeQuestsActive").gameObject.activeSelf != timeQuestsOn)
                genericView.SetActive("timeQuestsActive", timeQuestsOn);
        }

        /// <summary>
        /// Set by the window manager: a modal window, a tutorial message or a confirmation is
        /// open; the buttons hide under them.
        /// </summary>
        public bool modalMode
        {
            get { return _modalMode; }
            set
            {
                // The early return skips a full UpdateHUD pass when the window manager sets the
                // same value again.
                if (_modalMode == value)
                    return;
                _modalMode = value;
                UpdateHUD();
            }
        }

        /// <summary>
        /// Unlike the other two modal flags, this one leaves the back button visible, because
        /// UpdateHUD leaves it out of the back-button test.
        /// </summary>
        public bool modalModeTutorial
        {
            get { return _modalModeTutorial; }
            set
            {
                if (_modalModeTutorial == value)
                    return;
                _modalModeTutorial = value;
                UpdateHUD();
            }
        }

        public bool modalModeConfirm
        {
            get { return _modalModeConfirm; }
            set
            {
                if (_modalModeConfirm == value)
                    return;
                _modalModeConfirm = value;
                UpdateHUD();
            }
        }

        #region Counters

        /// <summary>
        /// Counter setters are write-only and format nothing beyond ToString.
        /// </summary>
        public int coins
        {
            set { genericView.SetText("coins", value.ToString()); }
        }

        public int fitBucks
        {
            set { genericView.SetText("fitBucks", value.ToString()); }
        }

        public string profileLevel
        {
            set { genericView.SetText("profileLevel", value); }
        }

        public string profileExpTxt
        {
            set { genericView.SetText("profileExp", value); }
        }

        /// <summary>
        /// The slider's own min and max decide what range the value maps to.
        /// </summary>
        public float profileExpProgress
        {
            set { genericView.GetComponent<Slider>("profileExpBar").value = value; }
        }

        /// <summary>
        /// These write into the "style" sub-view, which styleVisible shows or hides as a whole.
        /// </summary>
        public string stylePoints
        {
            set { style.SetText("stylePoints", value); }
        }

        public float styleProgress
        {
            set { style.GetComponent<Slider>("styleBar").value = value; }
        }

        public int styleCapacity
        {
            set { style.SetText("styleCapacity", value.ToString()); }
        }

        public bool styleVisible
        {
            set { style.gameObject.SetActive(value); }
        }

        public int fitPointsCount
        {
            set { fitPoints.SetText("fitPointsCount", value.ToString()); }
        }

        public bool fitPointsVisible
        {
            set { fitPoints.gameObject.SetActive(value); }
        }

        /// <summary>
        /// A count of 0 still sets the text "0", but the badge is hidden.
        /// </summary>
        public int dailyQuestCount
        {
            set { SetBadge("btnDailyQuests", value.ToString(), value > 0); }
        }

        /// <summary>
        /// This sets only the text. Visibility is separate through btnAchievCounterOn, and
        /// UpdateHUD never touches this counter.
        /// </summary>
        public int btnAchievCounter
        {
            set { ButtonView("btnAchievements").SetText("counter", value.ToString()); }
        }

        public bool btnAchievCounterOn
        {
            set { ButtonView("btnAchievements").SetActive("counter", value); }
        }

        public string visitorQuestsCount
        {
            set { ButtonView("btnVisitorQuests").SetText("counter", value); }
        }

        public string sportsmenCount
        {
            set { ButtonView("btnSportsmans").SetText("counter", value); }
        }

        /// <summary>
        /// Same badge rule as the daily quests: the badge shows only for a count above zero.
        /// </summary>
        public void SetShopNewItems(int count)
        {
            SetBadge("btnShop", count.ToString(), count > 0);
        }

        public void SetStorageNewItems(bool haveNew)
        {
            ButtonView("btnStorage").SetActive("newItems", haveNew);
        }

        #endregion

        #region Buttons

        /// <summary>
        /// Button getters look the control up on every call, with no caching.
        /// </summary>
        public Button btnBack
        {
            get { return genericView.GetComponent<Button>("btnBack"); }
        }

        public Button btnSportsmans
        {
            get { return ButtonView("btnSportsmans").GetComponent<Button>(); }
        }

        public Button btnStyle
        {
            get { return ButtonView("btnStyle").GetComponent<Button>(); }
        }

        public Button btnShop
        {
            get { return ButtonView("btnShop").GetComponent<Button>(); }
        }

        public Button btnStorage
        {
            get { return ButtonView("btnStorage").GetComponent<Button>(); }
        }

        public Button btnVisitorQuests
        {
            get { return ButtonView("btnVisitorQuests").GetComponent<Button>(); }
        }

        public Button btnSettings
        {
            get { return genericView.GetComponent<Button>("btnSettings"); }
        }

        public Button btnFriends
        {
            get { return genericView.GetComponent<Button>("btnFriends"); }
        }

        public Button btnHireAssistants
        {
            get { return genericView.GetComponent<Button>("btnHireAssistants"); }
        }

        /// <summary>
        /// This wraps the button's GameObject. UpdateHUD drives it through turnOn.
        /// </summary>
        public Enabler btnDailyBonus
        {
            get
            {
                if (_btnDailyBonus == null)
                    _btnDailyBonus = new Enabler(genericView.GetComponent<Button>("btnDailyBonus").gameObject);
                return _btnDailyBonus;
            }
        }

        public Enabler btnDailyQuests
        {
            get
            {
                if (_btnDailyQuests == null)
                    _btnDailyQuests = new Enabler(ButtonView("btnDailyQuests").gameObject);
                return _btnDailyQuests;
            }
        }

        public Enabler btnAchievementsEnabler
        {
            get
            {
                if (_btnAchievementsEnabler == null)
                    _btnAchievementsEnabler = new Enabler(ButtonView("btnAchievements").gameObject);
                return _btnAchievementsEnabler;
            }
        }

        /// <summary>
        /// The storage button shown while the daily quest backpack flies to it; it holds a
        /// "StorageTxt" label and a "StorageBar" fill as direct children.
        /// </summary>
        public Enabler btnStorageFake
        {
            get
            {
                if (_btnStorageFake == null)
                    _btnStorageFake = new Enabler(btnStorageFakeGO);
                return _btnStorageFake;
            }
        }

        /// <summary>
        /// Looked up fresh on each read. btnStorageFake wraps the result once, on its first access.
        /// </summary>
        public GameObject btnStorageFakeGO
        {
            get
            {
                UIGenericView storageFake = ButtonView("btnStorageFake");
                storageFake.GetComponent<Text>("StorageTxt");
                storageFake.GetComponent<Slider>("StorageBar");
                return storageFake.gameObject;
            }
        }

        /// <summary>
        /// Each read sets the hint's localized text again before returning its object, so the
        /// object is always returned with its text filled.
        /// </summary>
        public GameObject dailyQuestHint
        {
            get
            {
                genericView.SetText("dailyQuestHint", Data.Loc.Get("dailyQuestHint"));
                return genericView.GetTransform("dailyQuestHint").gameObject;
            }
        }

        #endregion

        #region Camera focus points

        /// <summary>
        /// Screen points a quarter in from the left and right edge (read through anchorMin), where
        /// the camera puts a character so the side panels do not cover it.
        /// </summary>
        public RectTransform focusPointLeft025
        {
            get { return genericView.GetComponent<RectTransform>("focusPointLeft025"); }
        }

        public RectTransform focusPointRight025
        {
            get { return genericView.GetComponent<RectTransform>("focusPointRight025"); }
        }

        #endregion

        #region Panels

        /// <summary>
        /// Panels are looked up on every access. Awake hides the exercise selector.
        /// </summary>
        public ExerciseSelectorPanel exerciseSelectorPanel
        {
            get { return genericView.GetComponent<ExerciseSelectorPanel>("exerciseSelectorPanel"); }
        }

        public HUDAssistantPanel assistantPanel
        {
            get { return genericView.GetComponent<HUDAssistantPanel>("assistantPanel"); }
        }

        public HUDAssistantClientPanel assistantClientPanel
        {
            get { return genericView.GetComponent<HUDAssistantClientPanel>("assistantClientPanel"); }
        }

        public HUDVisitorPanel visitorPanel
        {
            get { return genericView.GetComponent<HUDVisitorPanel>("visitorPanel"); }
        }

        public HUDSportsmanPanel sportsmanPanel
        {
            get { return genericView.GetComponent<HUDSportsmanPanel>("sportsmanPanel"); }
        }

        public HUDSkipPanel skipPanel
        {
            get { return genericView.GetComponent<HUDSkipPanel>("skipPanel"); }
        }

        #endregion

        #region Modes

        /// <summary>
        /// A mode change takes effect at once for the room buttons, and on the next frame for the
        /// time-quest marker.
        /// </summary>
        public void SetHUDMode(HUDMode newMode)
        {
            mode = newMode;
            UpdateHUD();
        }

        /// <summary>
        /// False hides every button and panel (a tutorial step or the expand edit mode); the back
        /// button stays while a back action is set.
        /// </summary>
        public void ShowAll(bool show)
        {
            showAll = show;
            UpdateHUD();
        }

        /// <summary>
        /// Only one back action is kept, so a new call replaces the earlier one.
        /// </summary>
        public void ShowBackButton(Action onBack)
        {
            backAction = onBack;
            UpdateHUD();
        }

        public void HideBackButton()
        {
            backAction = null;
            UpdateHUD();
        }

        /// <summary>
        /// This does not call UpdateHUD, because Update picks up the getter on the next frame.
        /// </summary>
        public void SetTimeQuestsActivityGetter(Func<bool> getter)
        {
            timeQuestsActivityGetter = getter;
        }

        /// <summary>
        /// Applies the mode and flags: counters show unless everything is hidden; the buttons also
        /// hide under a modal window, a confirmation or a tutorial message; the room buttons
        /// follow the room mode. The enablers ask their own callbacks again.
        /// </summary>
        public void UpdateHUD()
        {
            // Example: showAll true with only modalModeTutorial set gives false, so every button
            // hides while the counters stay.
            bool buttonsOn = showAll && !_modalMode && !_modalModeConfirm && !_modalModeTutorial;

            genericView.SetActive("coins", showAll);
            genericView.SetActive("btnAddCoins", buttonsOn);
            genericView.SetActive("fitBucks", showAll);
            genericView.SetActive("btnAddFitBucks", buttonsOn);
            genericView.SetActive("profileLevel", showAll);
            genericView.SetActive("profileExp", showAll);
            genericView.SetActive("profileExpBar", showAll);

            btnShop.gameObject.SetActive(buttonsOn);
            btnStorage.gameObject.SetActive(buttonsOn);
            btnSettings.gameObject.SetActive(buttonsOn);
            btnFriends.gameObject.SetActive(buttonsOn);
            // Room buttons need both buttonsOn and the matching mode, so with mode None none of
            // these four show.
            btnHireAssistants.gameObject.SetActive(buttonsOn && mode == HUDMode.Club);
            btnVisitorQuests.gameObject.SetActive(buttonsOn && mode == HUDMode.Club);
            btnStyle.gameObject.SetActive(buttonsOn && mode == HUDMode.Club);
            btnSportsmans.gameObject.SetActive(buttonsOn && mode == HUDMode.SportClub);
            // The back button ignores showAll and the tutorial flag, so it can remain while
            // everything else is hidden.
            btnBack.gameObject.SetActive(backAction != null && !_modalMode && !_modalModeConfirm);

            // These three go through their Enablers instead of SetActive, and the lazy getters
            // create the Enablers on first use.
            btnDailyBonus.turnOn = buttonsOn;
            btnDailyQuests.turnOn = buttonsOn;
            btnAchievementsEnabler.turnOn = buttonsOn;
        }

        #endregion

        private UIGenericView style
        {
            get { return genericView.GetComponent<UIGenericView>("style"); }
        }

        private UIGenericView fitPoints
        {
            get { return genericView.GetComponent<UIGenericView>("fitPoints"); }
        }

        /// <summary>
        /// A button with its own parts (counter, badge) under it.
        /// </summary>
        private UIGenericView ButtonView(string buttonName)
        {
            // Returns the UIGenericView found under buttonName, so the button's counter and badge
            // can be reached by their own names.
            genericView.GetComponent<Button>(buttonName);
            return genericView.GetComponent<UIGenericView>(buttonName);
        }

        /// <summary>
        /// Text and visibility are set together, so a hidden badge still holds the latest count.
        /// </summary>
        private void SetBadge(string buttonName, string text, bool on)
        {
            UIGenericView buttonView = ButtonView(buttonName);
            buttonView.SetText("counter", text);
            buttonView.SetActive("counter", on);
        }

        /// <summary>
        /// Setting anchorMin and anchorMax to the same point collapses the anchor, which is why the
        /// focus points are read through anchorMin.
        /// </summary>
        private static void SetAnchor(RectTransform point, float x)
        {
            point.anchorMin = new Vector2(x, 0.5f);
            point.anchorMax = new Vector2(x, 0.5f);
        }
    }
}
