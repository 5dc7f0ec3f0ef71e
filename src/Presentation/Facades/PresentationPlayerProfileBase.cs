/*
 * Adapts the player profile logic to the presentation layer. The explicit
 * IPlayerProfileInteractionProvider members forward coins, fit bucks, level, experience, fatigue,
 * the level-up reward and the spending calls straight to the bridged logic object. The bridge's
 * subscribe call must set logic before Start runs, because Start hooks the logic's level-up event
 * and relays it through the public onLevelUp event. Storage and the full-storage warning do
 * nothing here, for subclasses to override.
 */
using Logic.Facades.Interfaces.PlayerProfile;
using Presentation.Facades.Interfaces.PlayerProfile;
using Presentation.Providers;
using Bridge;
using Presentation.Base;
using Core.EventSystem;
using Logic.Player;
using UnityEngine;
using Data.PlayerProfile;
using View.Actors;
using View.Rooms;
using Core.Analytics;

namespace Presentation.Facades
{
    [BindBridgeInterface(typeof(ILogicPlayerProfile))]
    public abstract class PresentationPlayerProfileBase : BasePresentationFacade<ILogicPlayerProfile>, IPresentationPlayerProfile, IPlayerProfileInteractionProvider
    {
        public event Presentation.Providers.LevelUpEvent onLevelUp;

        #region Properties

        int IPlayerProfileInteractionProvider.coins
        {
            get { return logic.coins; }
        }

        int IPlayerProfileInteractionProvider.fitBucks
        {
            get { return logic.fitBucks; }
        }

        int IPlayerProfileInteractionProvider.level
        {
            get { return logic.level; }
        }

        Data.Cost IPlayerProfileInteractionProvider.levelUpReward
        {
            get { return logic.levelUpReward; }
        }

        int IPlayerProfileInteractionProvider.experience
        {
            get { return logic.experience; }
        }

        Core.Timer.TimerFloat IPlayerProfileInteractionProvider.fatigue
        {
            get { return logic.fatigue; }
        }

        /// <summary>
        /// Null in this base; the game facade returns the logic's storage instead.
        /// </summary>
        public virtual Logic.Player.LogicStorage storage
        {
            get { return null; }
        }

        #endregion

        [BindBridgeSubscribe]
        protected void Subscribe(ILogicPlayerProfile playerProfile)
        {
            logic = playerProfile;
        }

        [BindBridgeUnsubscribe]
        protected void Unsubscribe(ILogicPlayerProfile playerProfile)
        {
            logic = playerProfile;
        }

        protected void Start()
        {
            // Dereferences logic, so the bridge subscription has to have happened before Start.
            logic.onLevelUpEvent += OnLevelUp;
        }

        protected void OnDestroy()
        {
            // The null check lets a component that never received its logic be destroyed without
            // an exception.
            if (logic != null) logic.onLevelUpEvent -= OnLevelUp;
        }

        bool IPlayerProfileInteractionProvider.SpendMoney(Data.Cost cost, Analytics.MoneyInfo info, bool spendBucksIfNecessary)
        {
            return logic.SpendMoney(cost, info, spendBucksIfNecessary);
        }

        bool IPlayerProfileInteractionProvider.CanSpend(Data.Cost cost, bool forceFitBucks)
        {
            return logic.CanSpend(cost, forceFitBucks);
        }

        Data.Cost IPlayerProfileInteractionProvider.GetShortageCost(Data.Cost cost)
        {
            return logic.GetShortageCost(cost);
        }

        #region NotEnoughLogic
        public virtual void WarnStorageIsFull()
        {

        }
        #endregion

        #region Events

        private void OnLevelUp()
        {
            // Relays the logic's level-up to presentation listeners; with none attached, the null
            // check makes it a no-op.
            if (onLevelUp != null) onLevelUp();
        }

        #endregion
    }
}
