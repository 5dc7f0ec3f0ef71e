using Data;
using UnityEngine;

namespace View.UI
{
    /// <summary>
    /// The root of the game screen's UI (the "_GUIRoot" object): it holds the HUD, the effects,
    /// the tooltip, the tutorial overlay and every window, and on Awake builds the window manager
    /// and registers every window that is set, so at most one window shows at a time.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/GUI Root")]
    public class GUIRoot : MonoBehaviour
    {
        [Header("Parts")]
        public Canvas overheadUICanvas;
        public HUD.HUD hud;
        public UiFx fx;
        public TooltipView tooltip;
        public TutorialMsgView tutorialMsg;

        [Header("Windows")]
        public AssistantDetailsView assistantDetails;
        public BuyWithResourcesView buyWithResources;
        public ConfirmWithBucksView confirmWithBucks;
        public ConfirmWindow confirmWnd;
        public DailyBonusView dailyBonus;
        public DailyQuestView dailyQuests;
        public DebugView dbgView;
        public FriendsListView friendsList;
        public GymUnlockView gymUnlock;
        public HireAssistantsView hireAssistants;
        public HQView hq;
        public JuiceBarLockedView juiceBarLockedView;
        public LevelUpView levelUp;
        public RankAchievementsView rankAchievements;
        public RankLevelUpView rankLvlUp;
        public RateUsView rateUs;
        public SettingsView settingsWnd;
        public ShopUltimateView shopUltimate;
        public SportClubLockedView sportClubLockedView;
        public SportLaneQuestView sportLaneQuest;
        public SportTimeQuestView sportTimeQuest;
        public SportsmanTrainingView sportsmanTrainingView;
        public SportsmenView sportsmen;
        public SportsmenAgencyView sportsmenAgency;
        public StorageView storage;
        public StyleWindowView styleWindow;
        public VisitorQuestsView visitorQuests;

        /// <summary>
        /// Switches the windows; built on Awake.
        /// </summary>
        public WindowManager windows { get; private set; }

        /// <summary>
        /// True while a full-screen window (the shop) covers the world, so only the UI needs
        /// drawing.
        /// </summary>
        public bool renderUIOnly { get; private set; }

        void Awake()
        {
            windows = new WindowManager(overheadUICanvas, hud, this);

            AddWindow(WindowTypes.PopUp, confirmWnd);
            AddWindow(WindowTypes.BuyWithResources, buyWithResources);
            AddWindow(WindowTypes.ShopUltimate, shopUltimate);
            AddWindow(WindowTypes.VisitorQuests, visitorQuests);
            AddWindow(WindowTypes.SportsmansList, sportsmen);
            AddWindow(WindowTypes.LevelUp, levelUp);
            AddWindow(WindowTypes.ConfirmWithBucks, confirmWithBucks);
            AddWindow(WindowTypes.AssistantDetails, assistantDetails);
            AddWindow(WindowTypes.DailyBonus, dailyBonus);
            AddWindow(WindowTypes.DailyQuests, dailyQuests);
            AddWindow(WindowTypes.FriendsList, friendsList);
            AddWindow(WindowTypes.GymUnlock, gymUnlock);
            AddWindow(WindowTypes.HireAssistants, hireAssistants);
            AddWindow(WindowTypes.HQ, hq);
            AddWindow(WindowTypes.JuiceBarLocked, juiceBarLockedView);
            AddWindow(WindowTypes.RankAchievements, rankAchievements);
            AddWindow(WindowTypes.RankLevelUp, rankLvlUp);
            AddWindow(WindowTypes.RateUs, rateUs);
            AddWindow(WindowTypes.Settings, settingsWnd);
            AddWindow(WindowTypes.SportClubLocked, sportClubLockedView);
            AddWindow(WindowTypes.SportLaneQuest, sportLaneQuest);
            AddWindow(WindowTypes.SportTimeQuest, sportTimeQuest);
            AddWindow(WindowTypes.SportsmanTraining, sportsmanTrainingView);
            AddWindow(WindowTypes.SportsmenAgency, sportsmenAgency);
            AddWindow(WindowTypes.Storage, storage);
            AddWindow(WindowTypes.StyleWindow, styleWindow);
            AddWindow(WindowTypes.Debug, dbgView);
            // The modal message of the tutorial overlay is the tutorial's window.
            if (tutorialMsg != null)
                AddWindow(WindowTypes.TutorialMsg, tutorialMsg.modalMsgView);
        }

        // After every view of the scene woke up, so each has set itself up before it is hidden.
        void Start()
        {
            windows.ShowDefault();
        }

        /// <summary>
        /// Tells the player what is missing for a price; confirming opens the shop's bank on the
        /// currency to buy: bucks when the price is in bucks or may be paid in bucks, else coins.
        /// </summary>
        public void NeedMoneyMsg(Cost price, bool spendBucksIfNecessary)
        {
            confirmWnd.OnNeedMoney(price);

            bool needBucks = spendBucksIfNecessary || price.type != Cost.CostType.CoinsOnly;
            confirmWnd.OnConfirm = () =>
            {
                shopUltimate.Show();
                if (needBucks)
                    shopUltimate.ShowBankBucks();
                else
                    shopUltimate.ShowBankCoins();
            };
        }

        /// <summary>
        /// Off-engine nothing is drawn, so the mode is kept as state for whoever draws the screen.
        /// </summary>
        public void SetRenderUIOnly(bool uiOnly)
        {
            renderUIOnly = uiOnly;
        }

        void AddWindow(WindowTypes type, MonoBehaviour view)
        {
            if (view != null)
                windows.AddWindow(type, view);
        }
    }
}
