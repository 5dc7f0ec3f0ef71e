/*
 * Interface through which managers and facades reach the game core, plus the two delegate types it
 * raises; OnGameStarted is fired through the SafeInvoke extension, which skips the call when no
 * handler is attached. EquipmentManager reads roomManager, personManager and playerProfile from it
 * and asks it to save after each change.
 */
using System;
using System.Collections;

namespace Logic.Core
{
    using Logic.Characters;
    using Logic.Estate;
    using Logic.Facades;
    using Logic.Player;
    using Logic.Rooms;
    using Logic.Serialization;
    using Logic.Shop;
    using Logic.Statistics;

    public delegate void OnSaveGameCreated();

    public delegate void OnGameStarted(bool isNewPlayer);

    /// <summary>
    /// The game core as the managers and facades reach it: the managers and facades of the
    /// game-mode object they use, the purchase protocols, and the save.
    /// </summary>
    public interface IGameCore
    {
        IPlayerProfileManager playerProfile { get; }
        IPersonManager personManager { get; }
        IEquipmentManager equipmentManager { get; }
        /// <summary>
        /// EquipmentManager null-checks roomManager before using it in its queries and placement
        /// search, while EquipmentPurchaseProtocol uses it without a check.
        /// </summary>
        IRoomManager roomManager { get; }

        LogicSportAgency sportAgency { get; }
        LogicSportsmen sportsmen { get; }
        LogicAssistants assistants { get; }
        LogicQuests quests { get; }
        SportLaneQuestLogic sportLaneQuest { get; }
        SportTimeQuestLogic sportTimeQuest { get; }
        SportsmanTrainingLogic sportsmanTraining { get; }
        LogicShop shop { get; }
        LogicUltimateShop shopUltimate { get; }

        IShopPurchaseProtocol wallFloorShopPurchaseProtocol { get; }
        IShopPurchaseProtocol equipmentDecorShopPurchaseProtocol { get; }
        IShopPurchaseProtocol iapShopPurchaseProtocol { get; }

        StatisticsLogic statistics { get; }
        global::Core.Advertisement.Advertisements advertisements { get; }

        event OnGameStarted onGameStarted;

        bool isSaveEnabled { get; }

        void StartCoroutine(IEnumerator coroutine);
        void StopCoroutine(IEnumerator coroutine);
        void ChangeSaveGameBehaviour(SaveGameBehaviour saveGameBehaviour);
        /// <summary>
        /// EquipmentManager passes SaveSoon for moves and state changes, and SaveOnThisFrame, the
        /// default, for creation, upgrades and leaving edit mode.
        /// </summary>
        void ScheduleSave(ScheduledSaveType scheduledSaveType = ScheduledSaveType.SaveOnThisFrame);
        bool ImmediateSaveTransaction(bool onlyIfSaveQueued, Func<bool> performAction, Action rollbackAction);
    }
}
