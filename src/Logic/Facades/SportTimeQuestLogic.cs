/*
 * Runs a single sport club time quest and its save block. Reading quest lazily builds one from
 * random trained sportsman kinds, or replaces a claimed quest whose wait is over, while Update
 * polls for that moment each frame. Progress is recounted from the sportsmen at hand on character
 * birth, on a sportsman type change, on SetQuest and at the start of Claim. Claim then removes
 * those sportsmen and pays the rewards. Room size and level up static events are re-raised as this
 * facade's own events for its listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bridge;
using Core;
using Core.EventSystem;
using Core.Timer;
using Data;
using Data.Person;
using Data.PlayerProfile;
using Data.Room;
using Logic.Characters;
using Logic.Player;
using Logic.Rooms;
using Logic.Serialization;
using Presentation.Facades;
using UnityEngine;
using MoneyInfo = Core.Analytics.Analytics.MoneyInfo;

namespace Logic.Facades
{
    /// <summary>
    /// The time quest of the sport club: one quest at a time asking for sportsmen of some kinds.
    /// Its progress follows the sportsmen at hand; claiming it hands those sportsmen over for the
    /// rewards, and a new quest comes when the claim's timer has run out (or is skipped for
    /// bucks).
    /// </summary>
    [BindBridgeInterface(typeof(SportTimeQuestPresenter))]
    [AddComponentMenu("Kingdom/Logic/Facades/Sport Time Quest")]
    [DisallowMultipleComponent]
    public class SportTimeQuestLogic : BaseLogicFacade, IPersistent
    {
        /// <summary>
        /// Save block: the quest data plus each objective's data kept apart, because SetQuest
        /// rebuilds the objective logic objects from them on load.
        /// </summary>
        public class PersistentData
        {
            public SportTimeQuestData quest;
            public SportObjectiveData[] objectives;
        }

        /// <summary>
        /// Time quests open at this level, once the sport club is open too.
        /// </summary>
        public static readonly int unlockLevel = 5;

        /// <summary>
        /// Only sportsmen in one of these states count toward progress and toward what Claim needs,
        /// so one busy in other states is not counted.
        /// </summary>
        static readonly PersonState[] availableStates = { PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete };

        SportTimeQuestPresenter presenter;
        /// <summary>
        /// Null until the first read of quest or a load with a saved quest; Update and
        /// UpdateProgress use the field so they never create a quest themselves.
        /// </summary>
        SingleSportTimeQuest _quest;

        public event Action onQuestCompleted;
        public event Action onQuestClaimed;
        public event Action<string, RoomData, IRoomSetupDataInfo> onRoomSizeUpdated;
        public event Action<int> onLevelUp;

        public LogicSportsmen sportsmanManager
        {
            // Null when there is no person manager; CountSportsmen then counts zero of every kind.
            get { return gameCore.personManager != null ? gameCore.personManager.sportsmen : null; }
        }

        /// <summary>
        /// The current quest; a new one is made when there is none or the last one's wait is over.
        /// </summary>
        public SingleSportTimeQuest quest
        {
            get
            {
                // Reading this property can replace the quest, so callers holding an older
                // reference may see a claimed quest while this returns a new one.
                EnsureQuest();
                return _quest;
            }
        }

        /// <summary>
        /// Locked until the sport club is open, then until the unlock level.
        /// </summary>
        public CanUseFeatureResult canUseMyFeature
        {
            get
            {
                string sportClub = gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub);
                // An expand stage of zero or less means the club is not open yet; the result
                // carries the level of the club's next expand unlock.
                if (sportClub == null || gameCore.roomManager.GetRoomExpandStage(sportClub) <= 0)
                    return new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedGym, gameCore.roomManager.GetNextExpandUnlockLevel(sportClub));
                if (playerProfile.level < unlockLevel)
                    return new CanUseFeatureResult(CanUseFeatureResult.ResultType.NeededLevel, unlockLevel);
                return new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse, playerProfile.level);
            }
        }

        [BindBridgeSubscribe]
        private void Subscribe(SportTimeQuestPresenter presenter)
        {
            this.presenter = presenter;
        }

        private void Awake()
        {
            // Static events are global, so each handler added here is removed again in OnDestroy.
            StaticEvent<RoomSizeUpdatedEvent.Delegate, string, RoomData, IRoomSetupDataInfo>.Event += OnRoomSizeUpdated;
            StaticEvent<LevelUpEvent.Delegate, int>.Event += OnLevelUp;
            StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event += OnCharacterBirth;
            StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event += OnSportsmanTypeChanged;
        }

        private void OnDestroy()
        {
            StaticEvent<RoomSizeUpdatedEvent.Delegate, string, RoomData, IRoomSetupDataInfo>.Event -= OnRoomSizeUpdated;
            StaticEvent<LevelUpEvent.Delegate, int>.Event -= OnLevelUp;
            StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event -= OnCharacterBirth;
            StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event -= OnSportsmanTypeChanged;
            presenter = null;
        }

        private void Update()
        {
            if (_quest != null && _quest.claimed && IsWaitOver(_quest))
                NewQuest();
        }

        /// <summary>
        /// Hands over the sportsmen the quest asks for and grants its rewards. Throws
        /// QuestNotCompletedException when it is not completed or already claimed, and
        /// NeedMoreSportsmensException when the sportsmen are no longer all there.
        /// </summary>
        public void Claim()
        {
            // The quest is read through the property first, so a new one may be made. Progress is
            // then recounted so that the completed flag matches the sportsmen present now.
            SingleSportTimeQuest current = quest;
            UpdateProgress();
            if (current == null || !current.completed || current.claimed)
                throw new QuestNotCompletedException();
            // Progress never goes back, so a completed quest can still be short of sportsmen who
            // left or changed kind since; this checks the live count again.
            if (GetNeededSportsmensCount(current) > 0)
                throw new NeedMoreSportsmensException();

            var info = new MoneyInfo("TimeQuest", current.questTypeId);
            // Exactly the goal of each kind is removed: with goals of 2 of one kind and 1 of
            // another, 2 and 1 sportsmen leave.
            foreach (SportObjectiveLogic<SportObjectiveData> objective in current.objectives)
                sportsmanManager.RemoveSportsmen(objective.sportsmanType, objective.iterationsGoal, info);

            foreach (SportQuestReward reward in current.rewards)
            {
                switch (reward.rewardType)
                {
                    case SportQuestRewardType.Coin:
                        // Coins and bucks skip their own save scheduling because one save is
                        // scheduled for this frame once all rewards are in.
                        playerProfile.AddCoins(reward.count, info, false, false);
                        break;
                    case SportQuestRewardType.Resource:
                        playerProfile.AddResource(reward.itemId, reward.count, info, true);
                        break;
                    case SportQuestRewardType.Experience:
                        // Experience may raise the level, which sends LevelUpEvent and so reaches
                        // onLevelUp through OnLevelUp.
                        playerProfile.AddExperience(reward.count, false);
                        break;
                    case SportQuestRewardType.FitPoints:
                        playerProfile.AddFitPoints(reward.count);
                        break;
                    case SportQuestRewardType.Fitbucks:
                        playerProfile.AddFitBucks(reward.count, info, false, false);
                        break;
                }
            }

            // Marks the quest claimed; from then on the new quest timer decides when Update or
            // EnsureQuest replaces it.
            current.Claim();
            // Relies on the presenter bound through Subscribe and its PresentationClubBase
            // component.
            presenter.GetComponent<PresentationClubBase>().UpdateFitPoints();
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            if (onQuestClaimed != null)
                onQuestClaimed();
        }

        /// <summary>
        /// Pays bucks for the rest of the wait after a claim and starts the next quest; nothing
        /// happens when no wait runs or the bucks are short.
        /// </summary>
        public void SkipTimer()
        {
            SingleSportTimeQuest current = quest;
            // Returns early unless the quest is claimed and its timer still has time left.
            if (current == null || !current.claimed || current.newQuestTimer == null || current.newQuestTimer.secondsToFinish <= 0f)
                return;

            // Remaining seconds are rounded up before pricing, so 12.3 seconds are priced as 13.
            // The price is paid in bucks only, with no conversion.
            var cost = new Cost(Cost.CostType.BucksOnly, DynamicPrice.GetSkipCost((int)Math.Ceiling(current.newQuestTimer.secondsToFinish)));
            if (playerProfile.SpendMoney(cost, new MoneyInfo("TimeQuest", "SkipTimer"), false))
            {
                // The timer is finished and the next quest is made right away, without waiting for
                // Update.
                current.newQuestTimer.Complete();
                NewQuest();
            }
        }

        public int GetNeededSportsmensCount(SingleSportTimeQuest timeQuest)
        {
            // Sums each objective's shortfall, never below zero: a goal of 3 with 1 present adds
            // 2, and a goal of 1 with 4 present adds 0, giving 2.
            return timeQuest.objectives.Sum(o => Mathf.Max(0, o.iterationsGoal - CountSportsmen(o.sportsmanType)));
        }

        int CountSportsmen(SportsmanType sportsmanType)
        {
            LogicSportsmen manager = sportsmanManager;
            return manager != null ? manager.GetSportsmanCount(sportsmanType, null, availableStates) : 0;
        }

        /// <summary>
        /// Each objective counts the sportsmen of its kind at hand, up to its goal; progress never
        /// goes back. The quest completes when every objective is met.
        /// </summary>
        void UpdateProgress()
        {
            // A claimed or completed quest keeps its progress unchanged.
            if (_quest == null || _quest.claimed || _quest.completed)
                return;

            foreach (SportObjectiveLogic<SportObjectiveData> objective in _quest.objectives.ToList())
            {
                int available = CountSportsmen(objective.sportsmanType);
                // Steps are only ever added: with 1 done and 3 present, 2 steps are completed;
                // with 0 present, nothing changes.
                if (available > objective.iterationsDone)
                    objective.CompleteSteps(available - objective.iterationsDone);
            }
        }

        static bool IsWaitOver(SingleSportTimeQuest timeQuest)
        {
            // A quest with no timer counts as having no wait at all.
            return timeQuest.newQuestTimer == null || timeQuest.newQuestTimer.secondsToFinish <= 0f;
        }

        void EnsureQuest()
        {
            if (_quest == null || (_quest.claimed && IsWaitOver(_quest)))
                NewQuest();
        }

        /// <summary>
        /// One or two kinds of trained sportsmen, one to three of each; paid in coins (the kinds'
        /// prices), experience and fit points.
        /// </summary>
        void NewQuest()
        {
            // Candidate kinds are the distinct kinds that exercises train to and that have a row
            // in the sportsmen table; Sportsman_0 is the fallback when there are none.
            SportsmanType[] kinds = DataTables.instance.sportExercises
                .Select(e => e.trainTo)
                .Where(t => DataTables.instance.sportsmen.ContainsKey(t))
                .Distinct()
                .ToArray();
            if (kinds.Length == 0)
                kinds = new[] { SportsmanType.Sportsman_0 };

            // Random.Range on ints excludes its upper bound, so one or two kinds are chosen, and
            // never more than there are.
            int kindsCount = Mathf.Min(kinds.Length, UnityEngine.Random.Range(1, 3));
            // The kinds are shuffled by a random sort key and the first ones are kept; each gets a
            // goal of 1 to 3.
            List<SportObjectiveData> objectives = kinds
                .OrderBy(t => UnityEngine.Random.value)
                .Take(kindsCount)
                .Select(t => new SportObjectiveData() { sportsmanType = t, iterationsGoal = UnityEngine.Random.Range(1, 4) })
                .ToList();

            // Coins are goal times kind price. Example: 2 sportsmen priced 50 and 1 priced 120
            // give 220 coins, (int)(220 / 3.2) = 68 experience and max(1, 220 / 100) = 2 fit
            // points.
            int coins = objectives.Sum(o => o.iterationsGoal * DataTables.instance.sportsmen[o.sportsmanType].coins);
            var data = new SportTimeQuestData()
            {
                questTypeId = "TimeQuest",
                rewards = new[]
                {
                    new SportQuestReward() { rewardType = SportQuestRewardType.Coin, count = coins },
                    new SportQuestReward() { rewardType = SportQuestRewardType.Experience, count = (int)(coins / 3.2f) },
                    new SportQuestReward() { rewardType = SportQuestRewardType.FitPoints, count = Mathf.Max(1, coins / 100) },
                }
            };

            // SetQuest counts the sportsmen already present, so a fresh quest may start partly or
            // fully done.
            SetQuest(data, objectives);
            gameCore.ScheduleSave(ScheduledSaveType.SaveSoon);
        }

        void SetQuest(SportTimeQuestData data, IEnumerable<SportObjectiveData> objectives)
        {
            _quest = new SingleSportTimeQuest(data);
            foreach (SportObjectiveData objective in objectives)
                _quest.AddObjective(new SportObjectiveLogic<SportObjectiveData>(objective));
            // Called once all objectives are met; the save is done this frame so completion is
            // kept even if the game closes.
            _quest.OnQuestCompleted_Callback = OnQuestCompleted;
            UpdateProgress();
        }

        void OnQuestCompleted(Logic.Quests.BaseQuestLogic<SportTimeQuestData> completedQuest)
        {
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            if (onQuestCompleted != null)
                onQuestCompleted();
        }

        void OnCharacterBirth(Person person, bool restored, CharacterDestination destination)
        {
            // Only births of sportsmen can change the counts.
            if (person is PersonSportsman)
                UpdateProgress();
        }

        void OnSportsmanTypeChanged(PersonSportsman sportsman, SportsmanType sportsmanType)
        {
            UpdateProgress();
        }

        void OnRoomSizeUpdated(string roomName, RoomData roomData, IRoomSetupDataInfo roomSetupData)
        {
            // Re-raised for listeners of this facade.
            if (onRoomSizeUpdated != null)
                onRoomSizeUpdated(roomName, roomData, roomSetupData);
        }

        void OnLevelUp(int level)
        {
            // Re-raised for listeners of this facade; Claim's experience reward can cause it too.
            if (onLevelUp != null)
                onLevelUp(level);
        }

        #region IPersistent
        public string propertyName
        {
            // Key under which the save block is stored.
            get { return "SportTimeQuest"; }
        }

        public Type propertyType
        {
            get { return typeof(PersistentData); }
        }

        void IPersistent.InitDefaultData()
        {
            _quest = null;
        }

        bool IPersistent.Deserialize(object obj)
        {
            // Cleared first, so an empty or unreadable block leaves no quest, and a new one is
            // made on the next read of quest.
            _quest = null;
            if (obj == null)
                return true;

            PersistentData saved = obj as PersistentData;
            if (saved == null)
                return false;

            if (saved.quest != null)
                SetQuest(saved.quest, saved.objectives ?? new SportObjectiveData[0]);
            return true;
        }

        object IPersistent.Serialize()
        {
            // Without a quest an empty block is saved, and Deserialize then keeps the quest null.
            if (_quest == null)
                return new PersistentData();

            return new PersistentData()
            {
                quest = _quest.data,
                objectives = _quest.objectives.Select(o => o.GetData()).ToArray()
            };
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
            // A failed load drops whatever was read, so a new quest is made later.
            if (!success)
                _quest = null;
        }

        /// <summary>
        /// The wait for the next quest went on while the game was closed.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave)
        {
            // The remaining wait is reduced by the time away; once it reaches zero, Update makes
            // the next quest.
            if (_quest != null && _quest.newQuestTimer != null)
                _quest.newQuestTimer.FastForward((float)timePassedSinceSave.TotalSeconds);
        }

        void IPersistent.OnLoadSkipped()
        {
            // With the load skipped there is no quest, the same as the default data.
            _quest = null;
        }
        #endregion
    }
}
