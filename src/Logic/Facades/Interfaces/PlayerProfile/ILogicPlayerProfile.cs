using System;
using Data;
using Logic.Player;
using MoneyInfo = Core.Analytics.Analytics.MoneyInfo;

namespace Logic.Facades.Interfaces.PlayerProfile
{
    /// <summary>
    /// What the player profile presenter reads and calls; its presenter binds the logic component's
    /// events by name.
    /// </summary>
    public interface ILogicPlayerProfile
    {
        int coins { get; }
        int fitBucks { get; }
        int level { get; }
        int experience { get; }
        Cost levelUpReward { get; }
        global::Core.Timer.TimerFloat fatigue { get; }
        LogicStorage storage { get; }
        bool alreadyRateUs { get; set; }

        event Action<int, bool> onAddCoinsEvent;
        event Action onLevelUpEvent;

        bool SpendMoney(Cost cost, MoneyInfo info, bool spendBucksIfNecessary);
        bool CanSpend(Cost cost, bool forceFitBucks);
        Cost GetShortageCost(Cost cost);
        bool IsAnyTutorial();
    }
}
