/*
 * Runs the assistants' cycle on top of the person manager. Each frame, Update advances every
 * assistant: working ones through UpdateWork, whose reward grows with their clients' exercise
 * progress, and all others through UpdateTraining, driven by the level-up quest and the static
 * exercise-start event. The public Try methods move an assistant between states: TryStartWork
 * takes Idle to Work; TryCollectReward takes Work or WorkMax to Idle; TryTrainAssistant takes Idle
 * to WorkoutIdle; TryCancelTrainAssistant or TryLevelUp takes it back to Idle. On load,
 * CollectOfflineWorkReward works on the raw saved data before OnPersonsPostLoad hooks the live
 * assistants. Most state changes schedule a save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Analytics;
using Data;
using Data.Person;
using Data.Quests;
using Logic.Characters;
using Logic.Quests;
using Logic.Serialization;
using UnityEngine;

namespace Logic.Facades
{
    /// <summary>
    /// Assistants of the club: hiring, work with clients (coins and experience that grow while
    /// they train, offline too), training through a level-up quest and the level-up itself.
    /// An assistant's state lives in its PersonAssistantData, so it is saved with the persons.
    /// </summary>
    [AddComponentMenu("Kingdom/Logic/Facades/Logic Assistants")]
    [DisallowMultipleComponent]
    public class LogicAssistants : BaseLogicFacade
    {
        /// <summary>
        /// Raised from OnAssistantPostLoad, once for each assistant whose post-load hook was
        /// attached by OnPersonsPostLoad.
        /// </summary>
        public event Action<PersonAssistant> onAssistantPostLoad;

        /// <summary>
        /// Read through gameCore on every access, so it can be null; Update checks for that before
        /// doing anything.
        /// </summary>
        IPersonManager personManager { get { return gameCore.personManager; } }

        /// <summary>
        /// The event is static, so OnDestroy must unsubscribe, or the event would keep calling this
        /// component after it is destroyed.
        /// </summary>
        void Awake()
        {
            CharacterStartExerciseEvent.Event += OnCharacterStartExercise;
        }

        void OnDestroy()
        {
            CharacterStartExerciseEvent.Event -= OnCharacterStartExercise;
        }

        void Update()
        {
            if (personManager == null)
                return;

            // The assistants are copied to an array first, so any changes to the persons
            // collection made during the updates cannot break the enumeration.
            foreach (PersonAssistant assistant in personManager.persons.Values.OfType<PersonAssistant>().ToArray())
            {
                PersonAssistantData data = DataOf(assistant);
                // Only Work advances the reward. WorkMax and Idle also go to UpdateTraining, which
                // returns at once when there is no level-up quest.
                if (data.assistantState == AssistantState.Work)
                    UpdateWork(data, ClientDataLookup(id => personManager.GetPerson(id)));
                else
                    UpdateTraining(assistant, data);
            }
        }

        #region Queries
        public PersonAssistant GetAssistant(int assistantId)
        {
            return personManager.GetPerson(assistantId) as PersonAssistant;
        }

        public PersonAssistantData GetAssistantData(int assistantId)
        {
            PersonAssistant assistant = GetAssistant(assistantId);
            return assistant != null ? DataOf(assistant) : null;
        }

        public PersonAssistantClient GetAssistantClient(int clientId)
        {
            return personManager.GetPerson(clientId) as PersonAssistantClient;
        }

        public int[] GetAssistentClients(int assistantId)
        {
            PersonAssistantData data = GetAssistantData(assistantId);
            if (data == null || data.workData == null || data.workData.clients == null)
                return new int[0];
            // Ids that no longer resolve to a PersonAssistantClient are dropped from the result.
            return data.workData.clients.Where(id => personManager.GetPerson(id) is PersonAssistantClient).ToArray();
        }

        public PersonAssistant GetAssistentForClient(int clientId)
        {
            // Searches the client lists of all assistants one by one; gives null when no assistant
            // lists the id.
            return personManager.persons.Values.OfType<PersonAssistant>().FirstOrDefault(a =>
            {
                PersonAssistantData data = DataOf(a);
                return data.workData != null && data.workData.clients != null && data.workData.clients.Contains(clientId);
            });
        }

        public int GetCollectedCoinsReward(int assistantId)
        {
            PersonAssistantData data = GetAssistantData(assistantId);
            return data != null && data.workData != null ? data.workData.rewardCoins : 0;
        }

        public VisitorQuestLogic GetAssistantQuest(int assistantId)
        {
            PersonAssistantData data = GetAssistantData(assistantId);
            return data != null ? data.levelUpQuest : null;
        }

        public bool IsAssistantHasOngoingQuest(int assistantId)
        {
            VisitorQuestLogic quest = GetAssistantQuest(assistantId);
            return quest != null && !quest.completed;
        }

        /// <summary>
        /// Experience needed for the next level: the level's table value, lowered by the
        /// SelfLevelUpExpReduce skill. int.MaxValue when the table has no row for the level.
        /// </summary>
        public int GetLevelUpExp(int assistantId)
        {
            PersonAssistantData data = GetAssistantData(assistantId);
            if (data == null)
                return int.MaxValue;
            AssistantLevelUpData levelData = LevelData(data.level);
            if (levelData == null)
                return int.MaxValue;
            int reduce = SkillAmount(data, AssistentSkillType.SelfLevelUpExpReduce);
            // Uses integer math: expToLevelUp 250 with a 10% skill gives 250 - 2500/100 = 225. A
            // reduce of 100 or more gives 0.
            return Mathf.Max(0, levelData.expToLevelUp - levelData.expToLevelUp * reduce / 100);
        }

        public int GetMaxClients(int assistantId)
        {
            PersonAssistantData data = GetAssistantData(assistantId);
            AssistantLevelUpData levelData = data != null ? LevelData(data.level) : null;
            // Gives 0 for an unknown assistant or a level missing from the table, and then
            // TryStartWork refuses any client count.
            return levelData != null ? levelData.maxClients : 0;
        }
        #endregion

        #region Hire and select
        /// <summary>
        /// Brings a hired assistant into the club (the hire cost is paid by the caller).
        /// </summary>
        public int CreateAssistant(AssistentHireInfo info, PersonAppearance appearance, Analytics.MoneyInfo moneyInfo, string name)
        {
            if (moneyInfo.itemType != "")
                global::Core.PersistentCore.instance.analytics.AddMoneyEvent("Assistants", 1, moneyInfo.itemType, moneyInfo.itemId);
            // Returns the id the person manager gives the new assistant, created with the skill
            // types from the hire info.
            return personManager.CreateAssistant(appearance, name, info.mySkillTypes);
        }

        public void SelectAssistant(int assistantId)
        {
            personManager.SelectCharacterRequest(assistantId);
        }
        #endregion

        #region Work with clients
        /// <summary>
        /// An idle assistant takes 1..max clients; each client trains one exercise (shorter by the
        /// TrainTimeReduce skill) and the work ends with the longest of them.
        /// </summary>
        public bool TryStartWork(int assistantId, int clientsCount)
        {
            PersonAssistant assistant = GetAssistant(assistantId);
            if (assistant == null)
                return false;
            PersonAssistantData data = DataOf(assistant);
            // clientsCount must be within 1..GetMaxClients, so an assistant whose level has no
            // table row can never start work.
            if (data.assistantState != AssistantState.Idle || clientsCount <= 0 || clientsCount > GetMaxClients(assistantId))
                return false;

            // One exercise is picked at random for each client, and the same exercise may repeat.
            Exercise[] exercises = ClientExercises(data.level);
            if (exercises.Length == 0)
                return false;

            int reduce = SkillAmount(data, AssistentSkillType.TrainTimeReduce);
            int[] clients = new int[clientsCount];
            // finish starts at now and is raised to the latest client end. For example, durations
            // of 60 s and 90 s give now + 90 s.
            DateTime finish = DateTime.UtcNow;
            for (int i = 0; i < clientsCount; i++)
            {
                Exercise exercise = exercises[UnityEngine.Random.Range(0, exercises.Length)];
                TimeSpan duration = ClientDuration(exercise, reduce);
                clients[i] = personManager.CreateAssistantClient(data.name, exercise, duration);
                DateTime end = DateTime.UtcNow + duration;
                if (end > finish)
                    finish = end;
            }

            // Both rewards start at zero and only grow in UpdateWork.
            data.workData = new AssistantWorkData
            {
                clients = clients,
                workFininshTime = finish,
                rewardCoins = 0,
                rewardExpirience = 0,
                trainClientsCount = clientsCount
            };

            assistant.StartWork();
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return true;
        }

        /// <summary>
        /// Pays the coins gathered so far (work finished or not), gives the assistant its
        /// experience, sends the remaining clients home and makes the assistant idle.
        /// </summary>
        public bool TryCollectReward(int assistantId)
        {
            PersonAssistant assistant = GetAssistant(assistantId);
            if (assistant == null)
                return false;
            PersonAssistantData data = DataOf(assistant);
            if (data.assistantState != AssistantState.Work && data.assistantState != AssistantState.WorkMax)
                return false;

            // A Work assistant's reward is first brought up to now, so collecting early pays for
            // the part already done. A WorkMax assistant already holds its final reward.
            if (data.assistantState == AssistantState.Work)
                UpdateWork(data, ClientDataLookup(id => personManager.GetPerson(id)));
            // Clients that are still training are made to quit, so collecting early ends their
            // exercises.
            SendClientsHome(data);

            int coins = data.workData.rewardCoins;
            if (coins > 0)
                playerProfile.AddCoins(coins, new Analytics.MoneyInfo("Assistant", "WorkReward"), true);
            data.experience += data.workData.rewardExpirience;
            // The work data is replaced by one with an empty client list rather than set to null,
            // so later client lookups find nothing.
            data.workData = new AssistantWorkData { clients = new int[0] };

            assistant.EndWork();
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return true;
        }

        /// <summary>
        /// Called by the character manager on load, before clients whose exercise is over are
        /// dropped: brings the reward of working assistants up to now, finishing the work that
        /// ended while the game was closed.
        /// </summary>
        public void CollectOfflineWorkReward(List<PersonData> personsData)
        {
            // Client data is looked up in the saved PersonData, not among live persons. If an id
            // appears twice, the later entry wins.
            Dictionary<int, PersonData> byId = new Dictionary<int, PersonData>();
            foreach (PersonData personData in personsData)
                byId[personData.id] = personData;

            foreach (PersonAssistantData data in personsData.OfType<PersonAssistantData>())
            {
                if (data.assistantState == AssistantState.Work)
                {
                    UpdateWork(data, id =>
                    {
                        PersonData clientData;
                        return byId.TryGetValue(id, out clientData) ? clientData as PersonAssistantClientData : null;
                    });
                }
            }
        }

        /// <summary>
        /// Called by the character manager once every person is loaded.
        /// </summary>
        public void OnPersonsPostLoad()
        {
            foreach (PersonAssistant assistant in personManager.persons.Values.OfType<PersonAssistant>())
            {
                // Removing the handler before adding it keeps it attached only once, even if this
                // method runs again.
                assistant.onPostLoad -= OnAssistantPostLoad;
                assistant.onPostLoad += OnAssistantPostLoad;
            }
        }

        void OnAssistantPostLoad(PersonAssistant assistant)
        {
            // The handler detaches itself, so it runs once for each subscription.
            assistant.onPostLoad -= OnAssistantPostLoad;

            // Tasks are not saved: a working assistant starts its work loop again.
            if (assistant.GetAssistantState() == AssistantState.Work)
                assistant.StartWork();

            if (onAssistantPostLoad != null)
                onAssistantPostLoad(assistant);
        }

        /// <summary>
        /// Adapts a person lookup to the client-data lookup that UpdateWork takes. A missing
        /// person, or one whose data is not PersonAssistantClientData, gives null.
        /// </summary>
        Func<int, PersonAssistantClientData> ClientDataLookup(Func<int, Person> getPerson)
        {
            return id =>
            {
                Person person = getPerson(id);
                return person != null ? person.data as PersonAssistantClientData : null;
            };
        }

        /// <summary>
        /// Coins and experience of each client grow with the part of its exercise done; coins are
        /// raised by RavenueIncrease and capped by the level's maxCoins. At the finish time the work
        /// becomes WorkMax and the clients leave.
        /// </summary>
        void UpdateWork(PersonAssistantData data, Func<int, PersonAssistantClientData> getClient)
        {
            if (data.workData == null || data.workData.clients == null)
                return;

            DateTime now = DateTime.UtcNow;
            bool finished = now >= data.workData.workFininshTime;
            int reduce = SkillAmount(data, AssistentSkillType.TrainTimeReduce);
            int revenue = SkillAmount(data, AssistentSkillType.RavenueIncrease);

            float coins = 0f;
            float experience = 0f;
            foreach (int clientId in data.workData.clients)
            {
                PersonAssistantClientData client = getClient(clientId);
                // Clients that are gone or have no exercise add nothing, so the recomputed totals
                // can fall below earlier ones.
                if (client == null || client.workoutExercise == null)
                    continue;

                TimeSpan duration = ClientDuration(client.workoutExercise, reduce);
                float done = 1f;
                // The fraction done is 1 - remaining/duration: a 100 s exercise ending in 25 s
                // gives 0.75. Past the finish time, or with a zero duration, each client counts as
                // fully done.
                if (!finished && duration.TotalSeconds > 0)
                    done = Mathf.Clamp01(1f - (float)((client.exerciseEndTime - now).TotalSeconds / duration.TotalSeconds));

                // For example, 40 coins with RavenueIncrease 25 and 0.75 done gives 40 * 125 / 100
                // * 0.75 = 37.5, which is floored later.
                coins += client.workoutExercise.profits.coins * (100 + revenue) / 100f * done;
                experience += client.workoutExercise.profits.exp * done;
            }

            // Once the clients are gone the gathered reward stays as it is.
            if (coins > 0f || experience > 0f || finished)
            {
                AssistantLevelUpData levelData = LevelData(data.level);
                // A level with no table row gets no coin cap.
                int maxCoins = levelData != null ? levelData.maxCoins : int.MaxValue;
                // The cap applies to the new total before the Max is taken, so a smaller
                // recomputed total never lowers the stored reward.
                data.workData.rewardCoins = Math.Max(data.workData.rewardCoins, Math.Min(maxCoins, Mathf.FloorToInt(coins)));
                data.workData.rewardExpirience = Math.Max(data.workData.rewardExpirience, Mathf.FloorToInt(experience));
            }

            if (finished)
            {
                // WorkMax keeps Update from calling UpdateWork again, so the reward stays fixed
                // until TryCollectReward.
                data.SetAssistantState(AssistantState.WorkMax);
                SendClientsHome(data);
                if (gameCore != null && personManager != null && personManager.GetPerson(data.id) != null)
                    gameCore.ScheduleSave(ScheduledSaveType.SaveSoon);
            }
        }

        void SendClientsHome(PersonAssistantData data)
        {
            if (personManager == null || data.workData == null || data.workData.clients == null)
                return;

            foreach (int clientId in data.workData.clients)
            {
                PersonAssistantClient client = personManager.GetPerson(clientId) as PersonAssistantClient;
                // Clients already leaving or sentenced are skipped, so Quit is not called twice
                // when both UpdateWork and TryCollectReward send the same clients home.
                if (client != null && client.state != PersonState.Leaving && client.state != PersonState.Sentenced)
                    client.Quit();
            }
        }

        static Exercise[] ClientExercises(int assistantLevel)
        {
            // Only exercises that have equipment are used. When none has a tier at or below the
            // assistant's level, all of them are used; if there are none at all, TryStartWork
            // refuses.
            Exercise[] all = DataTables.instance.exercises.Values.Where(e => e.equipment != null).ToArray();
            Exercise[] suited = all.Where(e => e.tier <= assistantLevel).ToArray();
            return suited.Length > 0 ? suited : all;
        }

        static TimeSpan ClientDuration(Exercise exercise, int reducePercent)
        {
            // The percent is clamped to 0..100: a 60 s exercise with 25 gives 45 s, and 100 or
            // more gives a zero duration.
            return TimeSpan.FromSeconds(exercise.duration.TotalSeconds * (100 - Mathf.Clamp(reducePercent, 0, 100)) / 100.0);
        }
        #endregion

        #region Training and level-up
        /// <summary>
        /// An idle assistant with enough experience, below the last level, gets a level-up quest
        /// (exercises it must do itself) and starts training.
        /// </summary>
        public bool TryTrainAssistant(int assistantId)
        {
            PersonAssistantData data = GetAssistantData(assistantId);
            if (data == null || data.assistantState != AssistantState.Idle || data.levelUpQuest != null)
                return false;
            // The assistant needs enough experience, and the next level must exist in the table,
            // so an assistant at the last level cannot train.
            if (data.experience < GetLevelUpExp(assistantId) || LevelData(data.level + 1) == null)
                return false;

            VisitorQuestData questData = new VisitorQuestData(assistantId);
            // A null quest from the quest manager leaves the assistant untouched.
            VisitorQuestLogic quest = gameCore.quests.NewVisitorQuest(questData);
            if (quest == null)
                return false;
            questData.type = QuestType.Assistant;

            data.levelUpQuest = quest;
            // WorkoutIdle means the assistant is waiting for an exercise; the exercise-start event
            // moves it to Workout.
            data.SetAssistantState(AssistantState.WorkoutIdle);
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return true;
        }

        public bool TryCancelTrainAssistant(int assistantId)
        {
            PersonAssistant assistant = GetAssistant(assistantId);
            if (assistant == null)
                return false;
            PersonAssistantData data = DataOf(assistant);
            // Only the three training states can be cancelled; any other state is refused.
            if (data.assistantState != AssistantState.Workout && data.assistantState != AssistantState.WorkoutIdle && data.assistantState != AssistantState.WorkoutSentenced)
                return false;

            RemoveLevelUpQuest(data);
            data.SetAssistantState(AssistantState.Idle);

            // An exercise in progress is dropped with the training.
            if (assistant.isTraining)
                assistant.ResetTasks();

            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return true;
        }

        /// <summary>
        /// With the level-up quest completed: the level rises, the experience it cost is taken
        /// and the assistant is idle again.
        /// </summary>
        public bool TryLevelUp(int assistantId)
        {
            PersonAssistantData data = GetAssistantData(assistantId);
            if (data == null || data.levelUpQuest == null || !data.levelUpQuest.completed)
                return false;
            if (LevelData(data.level + 1) == null)
                return false;

            // GetLevelUpExp is read before the level rises, so the cost is that of the level being
            // left. Experience never drops below 0.
            data.experience = Mathf.Max(0, data.experience - GetLevelUpExp(assistantId));
            data.level += 1;
            RemoveLevelUpQuest(data);
            data.SetAssistantState(AssistantState.Idle);

            global::Core.PersistentCore.instance.analytics.GameEvent("AssistantLevelUp", "Level", data.level);
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return true;
        }

        void RemoveLevelUpQuest(PersonAssistantData data)
        {
            if (data.levelUpQuest != null)
            {
                // The quest is removed from the visitor quests as well as from the data, so the
                // quest manager stops tracking it too.
                gameCore.quests.visitorQuests.RemoveQuest(data.levelUpQuest);
                data.levelUpQuest = null;
            }
        }

        void OnCharacterStartExercise(Person person, bool restored, Logic.Estate.Equipment equipment, Exercise exercise, float speed)
        {
            PersonAssistant assistant = person as PersonAssistant;
            // The event is static, so the ReferenceEquals check ignores assistants that belong to
            // another person manager. Assistants without a level-up quest keep their state.
            if (assistant != null && ReferenceEquals(assistant.personManager, personManager) && DataOf(assistant).levelUpQuest != null)
                assistant.SetAssistantState(AssistantState.Workout);
        }

        /// <summary>
        /// A training assistant whose exercise is over (done, skipped or dropped) waits for the next
        /// one, or for its level-up once the quest is completed.
        /// </summary>
        void UpdateTraining(PersonAssistant assistant, PersonAssistantData data)
        {
            if (data.levelUpQuest == null)
                return;

            // Workout ends once isTraining turns false. The assistant then waits again, or becomes
            // WorkoutSentenced if the quest is now completed.
            if (data.assistantState == AssistantState.Workout && !assistant.isTraining)
                data.SetAssistantState(data.levelUpQuest.completed ? AssistantState.WorkoutSentenced : AssistantState.WorkoutIdle);
            else if (data.assistantState == AssistantState.WorkoutIdle && data.levelUpQuest.completed)
                data.SetAssistantState(AssistantState.WorkoutSentenced);
        }
        #endregion

        static PersonAssistantData DataOf(PersonAssistant assistant)
        {
            // A PersonAssistant whose data is of another type makes this cast throw
            // InvalidCastException.
            return (PersonAssistantData)assistant.data;
        }

        static AssistantLevelUpData LevelData(int level)
        {
            AssistantLevelUpData[] table = DataTables.instance.assistantLevelUpDatas;
            // Returns the first row with the matching level, or null when the table is missing or
            // has no such row; callers read null as that level not existing.
            return table != null ? table.FirstOrDefault(d => d.level == level) : null;
        }

        static int SkillAmount(PersonAssistantData data, AssistentSkillType type)
        {
            if (data.skillTypes == null)
                return 0;
            // Only the first skill of the given type counts; having none gives 0.
            AssistentSkillInfo skill = data.skills.FirstOrDefault(s => s.effectType == type);
            return skill != null ? skill.effectAmount : 0;
        }
    }
}
