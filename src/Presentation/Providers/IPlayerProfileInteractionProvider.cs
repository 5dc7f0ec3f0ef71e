using Core.Analytics;
using Core.Timer;
using Data;
using Logic.Player;

namespace Presentation.Providers
{
    public delegate void LevelUpEvent();

    /// <summary>
    /// The player profile as presenters and views see it: currencies, level, storage, spending and
    /// the storage-full warning.
    /// </summary>
    public interface IPlayerProfileInteractionProvider
    {
        int coins { get; }
        int fitBucks { get; }
        int level { get; }
        int experience { get; }
        Cost levelUpReward { get; }
        TimerFloat fatigue { get; }
        LogicStorage storage { get; }

        bool SpendMoney(Cost cost, Analytics.MoneyInfo info, bool spendBucksIfNecessary);
        bool CanSpend(Cost cost, bool forceFitBucks = false);
        Cost GetShortageCost(Cost cost);
        void WarnStorageIsFull();
    }
}
