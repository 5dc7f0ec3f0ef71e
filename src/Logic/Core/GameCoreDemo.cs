/*
 * Runs the game core for demo mode, where a club saved elsewhere is loaded for viewing with saving
 * switched off. Awake builds a SaveGame from either the bundled level or the downloaded file,
 * handing it the IPersistent components on this GameObject, and picks up the manager components
 * beside it. Start then loads that save and announces the game start to PersistentCore and to
 * onGameStarted listeners. A failed load also queues a dialog leading back to the main game.
 * Subsystems the demo lacks are exposed as null, and the save hooks of IGameCore do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Data.Person;
using Data.Estate.Info;
using Logic.Serialization;
using Core;
using Logic.Characters;
using Logic.Estate;
using Logic.Rooms;
using Logic.Shop;
using Logic.Player;
using Logic.Facades;
using Core.Advertisement;
using Logic.Statistics;
using Data;
using UnityEngine;

namespace Logic.Core
{
	[AddComponentMenu("Kingdom/Logic/Core/Game Core Demo")]
	public class GameCoreDemo : MonoBehaviour, IGameCore, IEstateTypeProvider, IExerciseProvider
	{
		// public

		public IPlayerProfileManager playerProfile { get; private set; }
		public IPersonManager personManager { get; private set; }
		public IEquipmentManager equipmentManager { get; private set; }
		public IRoomManager roomManager { get; private set; }
		/// <summary>
		/// This property and the ones down to advertisements return null in demo mode, except the
		/// two providers and the two purchase protocols, so any caller reaching them through
		/// IGameCore gets null.
		/// </summary>
		public IShopManager shopManager { get { return null; } } 
		public LogicSportShop sportShop { get { return null; } }
		public LogicSportAgency sportAgency { get { return null; } }
		public LogicSportsmen sportsmen { get { return null; } }
		public LogicAssistants assistants { get { return null; } }
		public LogicQuests quests { get { return null; } }
		public SportLaneQuestLogic sportLaneQuest { get { return null; } }
		public SportTimeQuestLogic sportTimeQuest { get { return null; } }
		public SportsmanTrainingLogic sportsmanTraining { get { return null; } }
		public LogicShop shop { get { return null; } }
		public LogicUltimateShop shopUltimate { get { return null; } }
		/// <summary>
		/// Both lookups are served by this class's own explicit interface methods further down,
		/// which read DataTables.
		/// </summary>
		public IEstateTypeProvider estateTypeProvider { get { return this; } }
		public IExerciseProvider exerciseProvider { get { return this; } }
		/// <summary>
		/// Forwards to the manager found in Awake, so reading it before Awake, or with no
		/// IRoomManager component present, dereferences null; the equipment protocol below has the
		/// same precondition.
		/// </summary>
		public IShopPurchaseProtocol wallFloorShopPurchaseProtocol { get { return roomManager.purchaseProtocol; } }
		public IShopPurchaseProtocol equipmentDecorShopPurchaseProtocol { get { return equipmentManager.purchaseProtocol; } }
		public IShopPurchaseProtocol iapShopPurchaseProtocol { get { return null; } }
		public StatisticsLogic statistics { get { return null; } }
		public Advertisements advertisements { get { return null; } }

		/// <summary>
		/// Subscribers are added to saveGameCreated, which starts as an empty lambda so it is never
		/// null.
		/// </summary>
		public event OnSaveGameCreated onSaveGameCreated { add { saveGameCreated += value; } remove { saveGameCreated -= value; } }

        /// <summary>
        /// Listeners always receive false, whether the start is announced from Start or from
        /// LoadSaveGame.
        /// </summary>
        public event OnGameStarted onGameStarted { add { onGameStartedHandlers += value; } remove { onGameStartedHandlers -= value; } }

		// private


		private SaveGame saveGame;
        private OnGameStarted onGameStartedHandlers;
		

		static System.Action mapModeEndingDelegate;

        static OnSaveGameCreated onSaveGameCreatedHandlers;

        private OnSaveGameCreated saveGameCreated = () => { };


		private void Awake()
		{
			var persistents = GetComponents<IPersistent>();

            // All IPersistent components on this GameObject are handed to the save game, so they
            // must be attached before Awake runs. The premade friend's club is a save bundled with
            // the game; a real friend's is the file downloaded from the server.
            saveGame = PersistentCore.demoLevelSource == DemoLevelSource.FromResource
                ? new SaveGame(Resources.Load<TextAsset>(FileSystem.ResourcePaths.DemoLevels.premadeFriend), persistents, this)
                : new SaveGame(FileSystem.ResourcePaths.Persistent.saveGameFriendFullPath, persistents, this);

			// GetComponent returns null for a missing component, and the properties that forward
			// to these managers then fail when read.
			playerProfile = GetComponent<IPlayerProfileManager>();
			personManager = GetComponent<IPersonManager>();
			equipmentManager = GetComponent<IEquipmentManager>();
			roomManager = GetComponent<IRoomManager>();
		}

		private void OnDestroy()
		{
		}

		private void Start()
		{
			UnityEngine.Debug.LogFormat("App persistent data path is: '{0}'", Application.persistentDataPath);

			// LoadSaveGame announces the start itself only on Success, so the Skipped and Failed
			// cases are announced here, each with false.
			var result = LoadSaveGame();
			if (result == SaveGame.LoadResult.Skipped || result == SaveGame.LoadResult.Failed)
			{
				PersistentCore.instance.NotifyGameStarted(false);
				onGameStartedHandlers.SafeInvoke(false);
			}
		}

		private void LateUpdate()
		{
		}

        /// <summary>
        /// An unknown id gives null rather than throwing; GetEstateType below follows the same
        /// rule.
        /// </summary>
        Data.Exercise IExerciseProvider.GetExercise(int id)
        {
            Data.Exercise result;
            if (Data.DataTables.instance.exercises.TryGetValue(id, out result))
                return result;
            return null;
		}

        Data.Estate.EstateType IEstateTypeProvider.GetEstateType(int id)
        {
            Data.Estate.EstateType result;
            if (Data.DataTables.instance.estateTypes.TryGetValue(id, out result))
                return result;
            return null;
		}

		/// <summary>
		/// Demo mode never writes the loaded club back: the save members below are empty or refuse.
		/// </summary>
		bool IGameCore.isSaveEnabled { get { return false; } }

		/// <summary>
		/// Lets plain objects such as Equipment run their timers as coroutines on this
		/// MonoBehaviour.
		/// </summary>
		void IGameCore.StartCoroutine(IEnumerator coroutine)
		{	
			base.StartCoroutine(coroutine);
		}

		/// <summary>
		/// Unity stops only the coroutine started with this same IEnumerator instance, so callers
		/// must keep the one they passed in.
		/// </summary>
		void IGameCore.StopCoroutine(IEnumerator coroutine)
		{
			base.StopCoroutine(coroutine);
		}

		void IGameCore.ChangeSaveGameBehaviour(SaveGameBehaviour saveGameBehaviour)
		{
		}

        void IGameCore.ScheduleSave(ScheduledSaveType scheduledSaveType)
        {
		}

        /// <summary>
        /// Returns false without invoking performAction or rollbackAction, so callers see the
        /// transaction as not performed.
        /// </summary>
        bool IGameCore.ImmediateSaveTransaction(bool onlyIfSaveQueued, Func<bool> performAction, System.Action rollbackAction)
        {
			return false;
		}

		private SaveGame.LoadResult LoadSaveGame()
		{
			// saveGame is set in Awake; if it is missing the method reports Failed, so Start still
			// announces the game start.
			if (saveGame != null)
			{
                // New blocks are logged for the bundled level only.
                var result = saveGame.Load(PersistentCore.demoLevelSource == DemoLevelSource.FromResource, true, null);

                switch (result)
				{
					case SaveGame.LoadResult.Success:
						{
							UnityEngine.Debug.Log("Demo mode Savegame loading OK.");
							PersistentCore.instance.NotifyGameStarted(false);
							onGameStartedHandlers.SafeInvoke(false);
						}
						break;

					case SaveGame.LoadResult.Failed:
						{
							UnityEngine.Debug.LogError("Demo mode Savegame loading Failed!");
							// Records which source failed to load, the bundled resource or the
							// downloaded file.
							PersistentCore.instance.analytics.GameEvent("DemoMode SaveGame Load Failed", "Source", PersistentCore.demoLevelSource.ToString());
                            // The dialog button, labelled by idReturn, schedules a switch to the
                            // main game with the file as the demo level source.
                            PersistentCore.instance.QueueModalConfirmMessage(Loc.Get("SaveGameLoadingFailedHeader"), Loc.Get("SaveGameLoadingFailedMessage"), 
                                () => PersistentCore.ScheduleGameModeSwitching(GameMode.MainGame, DemoLevelSource.FromFile), Loc.Get("idReturn"), null);
						}
						break;

					case SaveGame.LoadResult.Skipped:
						{
							UnityEngine.Debug.Log("Demo mode Savegame loading skipped.");
						}
						break;
				}

				return result;
			}

			return SaveGame.LoadResult.Failed;
        }
	}
}
