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
    /// The game core as the managers and facades reach it: every manager and facade of the
    /// game-mode object, the table lookups, the purchase protocols, and the save.
    /// </summary>
    public interface IGameCore
    {
        IPlayerProfileManager playerProfile { get; }
        IPersonManager personManager { get; }
        IEquipmentManager equipmentManager { get; }
        IRoomManager roomManager { get; }
        IShopManager shopManager { get; }

        LogicSportShop sportShop { get; }
        LogicSportAgency sportAgency { get; }
        LogicSportsmen sportsmen { get; }
        LogicAssistants assistants { get; }
        LogicQuests quests { get; }
        SportLaneQuestLogic sportLaneQuest { get; }
        SportTimeQuestLogic sportTimeQuest { get; }
        SportsmanTrainingLogic sportsmanTraining { get; }
        LogicShop shop { get; }
        LogicUltimateShop shopUltimate { get; }

        IEstateTypeProvider estateTypeProvider { get; }
        IExerciseProvider exerciseProvider { get; }

        IShopPurchaseProtocol wallFloorShopPurchaseProtocol { get; }
        IShopPurchaseProtocol equipmentDecorShopPurchaseProtocol { get; }
        IShopPurchaseProtocol iapShopPurchaseProtocol { get; }

        StatisticsLogic statistics { get; }
        global::Core.Advertisement.Advertisements advertisements { get; }

        event OnSaveGameCreated onSaveGameCreated;
        event OnGameStarted onGameStarted;

        bool isSaveEnabled { get; }

        void StartCoroutine(IEnumerator coroutine);
        void StopCoroutine(IEnumerator coroutine);
        void ChangeSaveGameBehaviour(SaveGameBehaviour saveGameBehaviour);
        void ScheduleSave(ScheduledSaveType scheduledSaveType = ScheduledSaveType.SaveOnThisFrame);
        bool ImmediateSaveTransaction(bool onlyIfSaveQueued, Func<bool> performAction, Action rollbackAction);
    }
}
