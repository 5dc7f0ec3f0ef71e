/*
 * Collects the game's logic components from its own GameObject, owns the SaveGame that loads and
 * saves them, and drives startup. Awake sets the static instance, builds the SaveGame from every
 * IPersistent component on the object and caches the manager components. Start loads the save: on
 * Success or Skipped it either runs post-load setup for an existing save or announces a new
 * player, and on Failed it leaves a quit dialog queued. LateUpdate, pause and quit drive the save
 * writes. The static getters let other code read player, room and quest values through the single
 * instance.
 */
using System.Collections;

namespace Logic.Core
{
	using System;
	using UnityEngine;
	using global::Core;
	using global::Core.Analytics;
	using Data;
	using Data.Estate;
	using Data.Room;
	using Facades;
	using FileSystem;
	using Logic;
	using Logic.Characters;
	using Logic.Estate;
	using Logic.Player;
	using Logic.Rooms;
	using Logic.Serialization;
	using Logic.Shop;
	using Logic.Statistics;
	using View.UI;
	using Exercise = Data.Exercise;

	[AddComponentMenu("Kingdom/Logic/Core/Game Core")]
	public class GameCore : MonoBehaviour, IGameCore, IEstateTypeProvider, IExerciseProvider
	{
		/// <summary>
		/// Set in Awake. Most static helpers below check it for null, log an error and return a
		/// fallback value while it is unset.
		/// </summary>
		static GameCore instance;

		/// <summary>
		/// Backing fields filled in Awake by GetComponent on this GameObject. A component that is
		/// not on the object leaves its field null.
		/// </summary>
		IPlayerProfileManager _playerProfile;
		IPersonManager _personManager;
		IEquipmentManager _equipmentManager;
		IRoomManager _roomManager;
		IShopManager _shopManager;

		LogicSportShop _sportShop;
		LogicSportAgency _sportAgency;
		LogicSportsmen _sportsmen;
		LogicAssistants _assistants;
		LogicQuests _quests;
		SportLaneQuestLogic _sportLaneQuest;
		SportTimeQuestLogic _sportTimeQuest;
		SportsmanTrainingLogic _sportsmanTraining;
		LogicShop _shop;
		LogicUltimateShop _shopUltimate;

		public IPlayerProfileManager playerProfile
		{
			get { return _playerProfile; }
			private set { _playerProfile = value; }
		}

		public IPersonManager personManager
		{
			get { return _personManager; }
			private set { _personManager = value; }
		}

		public IEquipmentManager equipmentManager
		{
			get { return _equipmentManager; }
			private set { _equipmentManager = value; }
		}

		public IRoomManager roomManager
		{
			get { return _roomManager; }
			private set { _roomManager = value; }
		}

		public IShopManager shopManager
		{
			get { return _shopManager; }
			private set { _shopManager = value; }
		}

		public LogicSportShop sportShop
		{
			get { return _sportShop; }
			private set { _sportShop = value; }
		}

		public LogicSportAgency sportAgency
		{
			get { return _sportAgency; }
			private set { _sportAgency = value; }
		}

		public LogicSportsmen sportsmen
		{
			get { return _sportsmen; }
			private set { _sportsmen = value; }
		}

		public LogicAssistants assistants
		{
			get { return _assistants; }
			private set { _assistants = value; }
		}

		public LogicQuests quests
		{
			get { return _quests; }
			private set { _quests = value; }
		}

		public SportLaneQuestLogic sportLaneQuest
		{
			get { return _sportLaneQuest; }
			private set { _sportLaneQuest = value; }
		}

		public SportTimeQuestLogic sportTimeQuest
		{
			get { return _sportTimeQuest; }
			private set { _sportTimeQuest = value; }
		}

		public SportsmanTrainingLogic sportsmanTraining
		{
			get { return _sportsmanTraining; }
			private set { _sportsmanTraining = value; }
		}

		public LogicShop shop
		{
			get { return _shop; }
			private set { _shop = value; }
		}

		public LogicUltimateShop shopUltimate
		{
			get { return _shopUltimate; }
			private set { _shopUltimate = value; }
		}

		/// <summary>
		/// Both provider properties return this object, whose explicit interface methods below look
		/// ids up in DataTables.
		/// </summary>
		public IEstateTypeProvider estateTypeProvider { get { return this; } }

		public IExerciseProvider exerciseProvider { get { return this; } }

		/// <summary>
		/// Read through the room manager on every access, so this is only usable after Awake has
		/// cached roomManager.
		/// </summary>
		public IShopPurchaseProtocol wallFloorShopPurchaseProtocol { get { return roomManager.purchaseProtocol; } }

		public IShopPurchaseProtocol equipmentDecorShopPurchaseProtocol { get { return equipmentManager.purchaseProtocol; } }

		/// <summary>
		/// Holds the LogicShop component, assigned in Awake.
		/// </summary>
		IShopPurchaseProtocol _iapShopPurchaseProtocol;

		public IShopPurchaseProtocol iapShopPurchaseProtocol
		{
			get { return _iapShopPurchaseProtocol; }
			private set { _iapShopPurchaseProtocol = value; }
		}

		StatisticsLogic _statistics;

		public StatisticsLogic statistics
		{
			get { return _statistics; }
			private set { _statistics = value; }
		}

		global::Core.Advertisement.Advertisements _advertisements;

		public global::Core.Advertisement.Advertisements advertisements
		{
			get { return _advertisements; }
			private set { _advertisements = value; }
		}

		/// <summary>
		/// Built in Awake. LateUpdate, the pause handler and the IGameCore members all forward to
		/// it.
		/// </summary>
		SaveGame saveGame;

		public event OnSaveGameCreated onSaveGameCreated;
		public event OnGameStarted onGameStarted;

		void Awake()
		{
			instance = this;

			statistics = new StatisticsLogic();
			advertisements = global::Core.Advertisement.Advertisements.instance;

			// Every component on this GameObject that implements IPersistent goes to SaveGame, so
			// a persistent logic component must sit on this object to be saved and loaded.
			var persistents = GetComponents<IPersistent>();
			saveGame = new SaveGame(ResourcePaths.Persistent.saveGameFullPath, persistents, this);
			// Removed again in OnDestroy.
			saveGame.onSaveGameCreated += OnSaveGameCreated;

			playerProfile = GetComponent<IPlayerProfileManager>();
			personManager = GetComponent<IPersonManager>();
			equipmentManager = GetComponent<IEquipmentManager>();
			roomManager = GetComponent<IRoomManager>();
			shopManager = GetComponent<IShopManager>();

			sportShop = GetComponent<LogicSportShop>();
			sportAgency = GetComponent<LogicSportAgency>();
			sportsmen = GetComponent<LogicSportsmen>();
			assistants = GetComponent<LogicAssistants>();
			quests = GetComponent<LogicQuests>();
			sportLaneQuest = GetComponent<SportLaneQuestLogic>();
			sportTimeQuest = GetComponent<SportTimeQuestLogic>();
			sportsmanTraining = GetComponent<SportsmanTrainingLogic>();
			shop = GetComponent<LogicShop>();
			shopUltimate = GetComponent<LogicUltimateShop>();

			// The in-app purchase protocol is the LogicShop component itself.
			iapShopPurchaseProtocol = shop;
		}

		void OnDestroy()
		{
			saveGame.onSaveGameCreated -= OnSaveGameCreated;
		}

		/// <summary>
		/// Unity runs Start after Awake, so all managers are cached before the save is loaded here.
		/// </summary>
		void Start()
		{
			Debug.LogFormat("App persistent data path is: '{0}'", Application.persistentDataPath);

			var loadResult = LoadSaveGame();

			// After a Failed load nothing more happens here. LoadSaveGame has already queued a
			// dialog whose buttons quit the game.
			if (loadResult == SaveGame.LoadResult.Skipped || loadResult == SaveGame.LoadResult.Success)
			{
				// Even after Success or Skipped there may be no save. In that case
				// PostLoadOrCreateSave is not called here; it runs from OnSaveGameCreated instead.
				if (saveGame.isSaveGameExists)
				{
					Debug.Log("SaveGame exists, normal startup.");

					PostLoadOrCreateSave();

					// The flag false marks a returning player. The new-player branch below passes
					// true.
					global::Core.PersistentCore.instance.NotifyGameStarted(false);
					if (onGameStarted != null) { onGameStarted(false); }
				}
				else
				{
					Debug.Log("SaveGame NOT exists, fast startup.");

					// сохранение не было загружено => новый игрок => фиксируем событие
					global::Core.PersistentCore.instance.analytics.SetCustomDimension(0, global::Core.Analytics.Analytics.CustomDimension.Level, playerProfile.level);
					global::Core.PersistentCore.instance.NotifyGameStarted(true);
					if (onGameStarted != null) { onGameStarted(true); }
				}
			}
		}

		/// <summary>
		/// Runs once per frame after all Update calls, giving SaveGame and Settings a chance to
		/// write any pending save.
		/// </summary>
		void LateUpdate()
		{
			if (saveGame != null)
			{
				saveGame.TrySave();
			}

			global::Core.Settings.TrySave();
		}

		void OnApplicationPause(bool pause)
		{
			// The app may be closed while in the background, so the save is written when it leaves
			// the foreground, with no wait for a pending SaveSoon.
			if (pause && saveGame != null)
			{
				// Scheduling for this frame and then calling TrySave straight away writes the save
				// inside this callback, not in a later LateUpdate.
				saveGame.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
				saveGame.TrySave();
			}
		}

		void OnApplicationQuit()
		{
			// Quitting goes through the same forced save as moving to the background.
			OnApplicationPause(true);
		}

		/// <summary>
		/// Статический метод возвращает количество оборудования.
		/// Если указан тип оборудования (уникальный и обычный) - подсчитывает типизированное оборудование.
		/// </summary>
		public static int GetEquipCount(int id, EstateType.Subtype type = EstateType.Subtype.Training)
		{
			// An id of -1 goes straight to the manager without the table check. Any other id not
			// found in estateTypes yields 0. This method does not check whether instance is set.
			if (id == -1) return instance.equipmentManager.GetEquipmentsCount(id, type);
			var ets = DataTables.instance.estateTypes;
			if (ets.ContainsKey(id))
			{
				return instance.equipmentManager.GetEquipmentsCount(id, type);
			}
			else return 0;
		}

		/// <summary>
		/// Статический метод, используемый для получение Экспанд Стейджа для переданного id = RoomType
		/// </summary>
		public static int GetRoomExpandStage(RoomType room)
		{
			// Maps the room type to a room name, then asks for that room's expand stage. The
			// uninitialized fallback is 0.
			if (instance != null) return instance.roomManager.GetRoomExpandStage(instance.roomManager.GetRoomNameOfType(room));
			else Debug.LogError("GameCore::GetRoomExpandStage called while not initialized");

			return 0;
		}

		/// <summary>
		/// Статический метод возвращающий Style уровень для рума с RoomType.Club
		/// </summary>
		public static int GetRoomStyle()
		{
			if (instance != null)
			{
				var roomCapacity = instance.roomManager.roomCapacity;
				// The style level is derived from the total style points of the Club room, through
				// roomCapacity.
				return roomCapacity.GetStyleLevel(roomCapacity.GetTotalStylePoints(instance.roomManager.GetRoomNameOfType(RoomType.Club)));
			}
			else Debug.LogError("GameCore::GetRoomExpandStage called while not initialized");

			return 0;
		}

		/// <summary>
		/// Статик метод возвращает уровень игрока
		/// </summary>
		public static int GetPlayerLevel()
		{
			if (instance != null) return instance.playerProfile.level;
			else Debug.LogError("GameCore::GetPlayerLevel called while not initialized");

			// Falls back to level 1 when the instance is unset.
			return 1;
		}

		/// <summary>
		/// Returns 0 while the daily bonus is locked by level. Otherwise it returns currentDay,
		/// plus one once the user has accepted that day: currentDay 3 accepted gives 4, not
		/// accepted gives 3. Before init the result is 1.
		/// </summary>
		public static int GetDailyBonusDay()
		{
			if (instance != null)
			{
				var dailyBonus = instance.quests.dailyBonus;

				if (dailyBonus.IsAvailableByLevel())
				{
					return dailyBonus.acceptedByUser ? dailyBonus.currentDay + 1 : dailyBonus.currentDay;
				}

				return 0;
			}
			else Debug.LogError("GameCore::GetDailyBonusDay called while not initialized");

			return 1;
		}

		public static int GetStorageCapacity()
		{
			// Falls back to a capacity of 1 when the instance is unset.
			if (instance != null) return instance.playerProfile.storage.capacity;
			else Debug.LogError("GameCore::GetStorageCapacity called while not initialized");

			return 1;
		}

		public static int GetSportsmenCapacity()
		{
			// Falls back to a capacity of 1 when the instance is unset.
			if (instance != null) return instance.sportsmen.GetSportsmenCapacity();
			else Debug.LogError("GameCore::GetSportsmenCapacity called while not initialized");

			return 1;
		}

		Exercise IExerciseProvider.GetExercise(int id)
		{
			Exercise result;
			// An unknown id returns null instead of throwing.
			return !DataTables.instance.exercises.TryGetValue(id, out result) ? null : result;
		}

		EstateType IEstateTypeProvider.GetEstateType(int id)
		{
			EstateType result;
			// An unknown id returns null instead of throwing.
			return !DataTables.instance.estateTypes.TryGetValue(id, out result) ? null : result;
		}

		/// <summary>
		/// Started from PostLoadOrCreateSave. Calls UpdateAds once a second for as long as the
		/// application is playing.
		/// </summary>
		IEnumerator AdvertisementsUpdate()
		{
			while (Application.isPlaying)
			{
				if (advertisements != null)
					advertisements.UpdateAds();

				yield return new WaitForSeconds(1);
			}
		}

		SaveGame.LoadResult LoadSaveGame()
		{
			// Cleared first so every branch below decides whether loading counts as passed.
			DebugHacks.gamePassedLoading = false;

			if (saveGame != null)
			{
				// Logging for newly created persistents and for a missing source is turned off.
				// The timestamps of files downloaded by the network controller are passed to
				// SaveGame.
				var loadResult = saveGame.Load(logNewPersistentCreating: false, logWhenSourceIsNotFound: false, downloadedFileTimeStamps: global::Core.PersistentCore.instance.networkController.downloadedFileTimeStamps);
				switch (loadResult)
				{
					case SaveGame.LoadResult.Success:
						DebugHacks.gameLoaded = true;
						DebugHacks.gamePassedLoading = true;
						Debug.Log("Savegame loading OK.");

						break;
					case SaveGame.LoadResult.Failed:
						Debug.LogError("Savegame loading Failed!");
						global::Core.PersistentCore.instance.analytics.GameEvent("SaveGame Load Failed", "ProfileID", global::Core.PersistentCore.instance.networkController.profileId);
						// Shows a two-button dialog: contact support and then quit, or quit
						// directly. Both choices quit with isCriticalError set.
						global::Core.PersistentCore.instance.QueueModalConfirmMessage(Loc.Get("SaveGameLoadingFailedHeader"), Loc.Get("SaveGameLoadingFailedMessage"), () =>
						{
							var profileId = global::Core.PersistentCore.instance.networkController.profileId;
							var subject = string.Format("{0} save game loading failed (Player id: {1})", Application.productName, profileId != string.Empty ? profileId : "<none>");
							var headerText = string.Format("Hello {0}!\n\n", Application.companyName);
							global::Core.PersistentCore.instance.ContactSupport(subject, headerText);
							global::Core.PersistentCore.Quit(isCriticalError: true);
						}, Loc.Get("ContactSupportButton"), () => global::Core.PersistentCore.Quit(isCriticalError: true), Loc.Get("idQuitGame"));
						break;
					case SaveGame.LoadResult.Skipped:
						DebugHacks.gamePassedLoading = true;
						Debug.Log("Demo mode Savegame loading skipped.");

						break;
				}

				return loadResult;
			}
			else
			{
				// With no SaveGame, loading still counts as passed, but Failed is returned, so
				// Start does nothing further.
				DebugHacks.gamePassedLoading = true;
				return SaveGame.LoadResult.Failed;
			}
		}

		/// <summary>
		/// Raised by SaveGame when it creates a save. Runs the same setup as a loaded save,
		/// notifies PersistentCore, then raises this class's own event.
		/// </summary>
		void OnSaveGameCreated()
		{
			Debug.Log(">>> SaveGame created.");

			PostLoadOrCreateSave();
			global::Core.PersistentCore.instance.NotifySaveGameCreated();

			if (onSaveGameCreated == null) return;
			onSaveGameCreated();
		}

		/// <summary>
		/// Called for a loaded save from Start and for a new one from OnSaveGameCreated. It needs
		/// playerProfile and shop, so it must run after Awake.
		/// </summary>
		void PostLoadOrCreateSave()
		{
			// уровень только что загружен или создан
			global::Core.PersistentCore.instance.analytics.SetCustomDimension(0, global::Core.Analytics.Analytics.CustomDimension.Level, playerProfile.level);

			if (advertisements != null)
			{
				// уровень только что загружен или создан
				advertisements.SetupCurLevel(playerProfile.level);
				// The in-app purchase count is the number of entries in the shop's persisted
				// purchase history.
				advertisements.SetupInAppsCount(shop.persistentData.purchaseHistory.Count);

				// каждый раз после загрузки
				advertisements.Init(playerProfile.adverticementsData);

				StartCoroutine(AdvertisementsUpdate());
			}
		}

		/// <summary>
		/// These IGameCore members forward to saveGame without a null check, so they depend on
		/// Awake having run.
		/// </summary>
		bool IGameCore.isSaveEnabled
		{
			get { return saveGame.isSaveEnabled; }
		}

		void IGameCore.StartCoroutine(IEnumerator coroutine)
		{
			StartCoroutine(coroutine);
		}

		void IGameCore.StopCoroutine(IEnumerator coroutine)
		{
			StopCoroutine(coroutine);
		}

		void IGameCore.ChangeSaveGameBehaviour(SaveGameBehaviour saveGameBehaviour)
		{
			saveGame.ChangeSaveGameBehaviour(saveGameBehaviour);
		}

		void IGameCore.ScheduleSave(ScheduledSaveType scheduledSaveType)
		{
			saveGame.ScheduleSave(scheduledSaveType);
		}

		/// <summary>
		/// The result is whatever SaveGame.ImmediateSaveTransaction returns for the given action
		/// and rollback.
		/// </summary>
		bool IGameCore.ImmediateSaveTransaction(bool onlyIfSaveQueued, Func<bool> performAction, Action rollbackAction)
		{
			return saveGame.ImmediateSaveTransaction(onlyIfSaveQueued, performAction, rollbackAction);
		}
	}
}
