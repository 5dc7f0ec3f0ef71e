using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Id of each window the window manager switches; None means no window is open.
    /// </summary>
    public enum WindowTypes
    {
        None,
        PopUp,
        BuyWithResources,
        TutorialMsg,
        ShopUltimate,
        VisitorQuests,
        SportsmansList,
        LevelUp,
        ConfirmWithBucks,
        AssistantDetails,
        DailyBonus,
        DailyQuests,
        FriendsList,
        GymUnlock,
        HireAssistants,
        HQ,
        JuiceBarLocked,
        RankAchievements,
        RankLevelUp,
        RateUs,
        Settings,
        SportClubLocked,
        SportLaneQuest,
        SportTimeQuest,
        SportsmanTraining,
        SportsmenAgency,
        Storage,
        StyleWindow,
        Debug,
    }

    /// <summary>
    /// A window opened; the flags are the opened window's.
    /// </summary>
    public delegate void OnWindowOpened_Delegate(bool isModal, bool hideOverhead);

    public delegate void OnWindowOpened_Delegate2(WindowTypes type, UIBaseView view);

    /// <summary>
    /// The last open window closed and no other window replaced it.
    /// </summary>
    public delegate void OnWindowClose_Delegate(WindowTypes type);
}
