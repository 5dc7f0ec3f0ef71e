using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Data.Estate;
using Data.Quests;
using Data.Room;
using Logic.Characters;
using Logic.Core;
using Logic.Rooms;
using Logic.Serialization;
using Presentation.Quests;
using UnityEngine;

namespace Logic.Quests
{
    /// <summary>
    /// The visitors' quests (and the assistants' level-up workouts, which are made the same way):
    /// generated from the club's machines, advanced when their person ends an exercise, and kept
    /// as slots with a timer after a kick. Saves every quest with its objectives.
    /// </summary>
    public class VisitorQuestsManager : BaseQuestManager<VisitorQuestLogic, VisitorQuestData>, IPersistent
    {
        /// <summary>
        /// One saved quest: its data (shared with the person that holds it) and its objectives.
        /// </summary>
        public class SavedQuest
        {
            public VisitorQuestData quest;
            public List<VisitorQuestObjectiveData> objectives = new List<VisitorQuestObjectiveData>();
        }

        public class PersistentData
        {
            public List<SavedQuest> quests = new List<SavedQuest>();
        }

        /// <summary>
        /// Chance that a quest whose visitor could join the sport club rewards that instead of
        /// coins.
        /// </summary>
        static readonly float becomeSportsmanChance = 0.2f;

        public PresentationQuestsVisitor presenter;

        readonly List<VisitorQuestData> questDatas = new List<VisitorQuestData>();

        public VisitorQuestsManager(IGameCore gameCore) : base(gameCore)
        {
            // Before the end reaches the presenters, so they see the quest advanced.
            CharacterFinishingExerciseEvent.Event += OnCharacterEndedExercise;
        }

        public void OnDestroy()
        {
            CharacterFinishingExerciseEvent.Event -= OnCharacterEndedExercise;
            foreach (VisitorQuestLogic quest in _quests)
                quest.UnSubscribeTimeUpdate();
        }

        public IRoomManager roomManager
        {
            get { return gameCore.roomManager; }
        }

        /// <summary>
        /// The running quest of that visitor (or assistant); a slot left by a kicked visitor is
        /// not a running quest.
        /// </summary>
        public VisitorQuestLogic GetVisitorQuest(int visitorId)
        {
            return _quests.FirstOrDefault(q => q.visitorId == visitorId && q.timer == null);
        }

        #region Generation
        /// <summary>
        /// Makes a quest on the data and adds it: one wish at levels 1-2, two at 3-5, three from 6
        /// on, each an exercise on a machine of the club (machines of the player's level when the
        /// club has too few). simpleEquipmentChance is the chance the quest asks only for simple
        /// machines.
        /// </summary>
        public VisitorQuestLogic GenerateRandomQuest(VisitorQuestData data, float simpleEquipmentChance, int level)
        {
            ExerciseEquipSelector.UpdateAvailability(gameCore);

            int count = level <= 2 ? 1 : (level <= 5 ? 2 : 3);
            bool simple = UnityEngine.Random.value < simpleEquipmentChance;
            List<EstateType> equipment = ExerciseEquipSelector.RandomEquip(gameCore, simple, IsInClub, count);

            VisitorQuestLogic quest = new VisitorQuestLogic(data, playerProfile);
            foreach (EstateType equip in equipment)
            {
                if (equip == null || equip.exercises == null || equip.exercises.Length == 0)
                    continue;

                Exercise exercise = ExerciseEquipSelector.RandomExerciseFromEquip(gameCore, equip, simple);
                quest.AddObjective(new VisitorQuestObjectiveData()
                {
                    type = VisitorQuestType.Exercise,
                    exercise = exercise,
                    iterationsGoal = 1,
                    rewardType = QuestRewardType.Coins
                });
            }

            if (quest.objectivesCount == 0)
            {
                Debug.LogError("VisitorQuestsManager: no equipment to make a quest from");
                return null;
            }

            if (CanBecomeSportsman() && UnityEngine.Random.value < becomeSportsmanChance)
                quest.objectives[quest.objectivesCount - 1].GetData().rewardType = QuestRewardType.BecameSportsmen;

            AddQuest(quest, questDatas);
            return quest;
        }

        bool IsInClub(EstateType equip)
        {
            return gameCore.equipmentManager != null && gameCore.equipmentManager.GetEquipmentsCount(equip.id) > 0;
        }

        /// <summary>
        /// Only an open sport club with room on the bench takes new sportsmen.
        /// </summary>
        bool CanBecomeSportsman()
        {
            if (sportsmen == null)
                return false;

            string sportClub = roomManager.GetRoomNameOfType(RoomType.SportClub);
            return sportClub != null && roomManager.GetRoomExpandStage(sportClub) > 0 && sportsmen.CanAdd();
        }
        #endregion

        public void RemoveQuest(VisitorQuestLogic quest)
        {
            if (quest == null)
                return;

            quest.UnSubscribeTimeUpdate();
            RemoveQuest(quest, questDatas);
            if (presenter != null)
                presenter.UpdateView();
        }

        /// <summary>
        /// A finished exercise counts for the quest of the person that did it.
        /// </summary>
        void OnCharacterEndedExercise(Person person, Logic.Estate.Equipment equipment, Exercise exercise, bool skipped)
        {
            if (person == null || exercise == null)
                return;

            VisitorQuestLogic quest = GetVisitorQuest(person.id);
            if (quest == null || quest.completed)
                return;

            if (quest.OnExerciseDone(exercise))
            {
                gameCore.ScheduleSave(ScheduledSaveType.SaveSoon);
                if (presenter != null)
                    presenter.UpdateView();
            }
        }

        /// <summary>
        /// A slot left by a kicked visitor is freed when its wait ends.
        /// </summary>
        protected override void OnTimeRunOut(BaseQuestLogic<VisitorQuestData> quest)
        {
            RemoveQuest((VisitorQuestLogic)quest);
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            if (OnTimeRunOut_Callback != null)
                OnTimeRunOut_Callback(quest);
        }

        #region IPersistent
        string IPersistent.propertyName
        {
            get { return "VisitorQuests"; }
        }

        Type IPersistent.propertyType
        {
            get { return typeof(PersistentData); }
        }

        void IPersistent.InitDefaultData()
        {
            Clear();
        }

        /// <summary>
        /// Rebuilds every quest with its objectives at once, so the persons restored later find
        /// their quests here.
        /// </summary>
        bool IPersistent.Deserialize(object obj)
        {
            Clear();
            PersistentData saved = obj as PersistentData;
            if (obj != null && saved == null)
                return false;
            if (saved == null || saved.quests == null)
                return true;

            foreach (SavedQuest entry in saved.quests)
            {
                if (entry == null || entry.quest == null)
                    continue;

                VisitorQuestLogic quest = new VisitorQuestLogic(entry.quest, playerProfile);
                if (entry.objectives != null)
                {
                    foreach (VisitorQuestObjectiveData objective in entry.objectives)
                        quest.AddObjective(objective);
                }
                _quests.Add(quest);
                quest.AddSelfToDataStorage(questDatas);
                quest.OnQuestClaimed_Callback = OnQuestClaimed;
                quest.OnQuestCompleted_Callback = OnQuestCompleted;
                quest.OnTimeRunOut_Callback = OnTimeRunOut;
                quest.SubscribeTimeUpdate();
            }
            return true;
        }

        object IPersistent.Serialize()
        {
            PersistentData data = new PersistentData();
            foreach (VisitorQuestLogic quest in _quests)
            {
                data.quests.Add(new SavedQuest()
                {
                    quest = quest.data,
                    objectives = quest.objectives.Select(o => o.GetData()).ToList()
                });
            }
            return data;
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
            if (!success)
                Clear();
        }

        /// <summary>
        /// Waits of kicked visitors' slots went on while the game was closed.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave)
        {
            foreach (VisitorQuestLogic quest in _quests)
            {
                if (quest.timer != null)
                    quest.timer.FastForward((float)timePassedSinceSave.TotalSeconds);
            }
        }

        void IPersistent.OnLoadSkipped()
        {
            Clear();
        }

        void Clear()
        {
            foreach (VisitorQuestLogic quest in _quests)
                quest.UnSubscribeTimeUpdate();
            _quests.Clear();
            questDatas.Clear();
        }
        #endregion
    }
}
