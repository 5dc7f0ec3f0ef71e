/*
 * Keeps the club's persons in an id-keyed dictionary and their data in a list that the save system
 * stores. It creates sportsmen, assistants and assistant clients, ticks their tasks once per
 * frame, and removes persons marked Sentenced after the tick. Persons raise static character
 * events; IsMine filters those, and each one either becomes a request to the bound presenter or is
 * raised again as this class's own id-based event. The dictionary and the saved list must change
 * together: AddNewPerson adds to both and CleanupSentenced removes from both. When loading,
 * OnPreLoad clears the persons, Deserialize adopts the saved data, the derived class's OnLoaded
 * runs, and then OnPostLoad replays the time spent away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bridge;
using Core.Collections;
using Data;
using Data.Estate;
using Data.Person;
using Data.Quests;
using Data.Room;
using Logic.Characters;
using Logic.Characters.Tasks;
using Logic.Core;
using Logic.Facades.Interfaces.CharacterManager;
using Logic.Serialization;
using Presentation.Facades.Interfaces.CharacterManager;
using UnityEngine;

namespace Logic.Facades
{
    /// <summary>
    /// Owns every person of the club: creates, ticks, selects and removes them, keeps their data
    /// for the save and tells its presenter what happens to them.
    /// </summary>
    [BindBridgeInterface(typeof(IPresentationCharacterManager))]
    public abstract class LogicCharacterManagerBase : BaseLogicFacade, IPersonManager, ILogicCharacterManager, IPersistent
    {
        [Header("Characters settings")]
        [Tooltip("Delay before the first visitor spawn check (in seconds).")]
        public float initialVisitorSpawnCheckTime = 1.0f;

        /// <summary>
        /// Serialized, so its value comes from the Inspector; persons read it through the
        /// idleSettings property.
        /// </summary>
        [SerializeField]
        IdleSettings idleSettings_ = new IdleSettings();

        /// <summary>
        /// Stays null while no presenter is bound. Every forwarding method tests it, so character
        /// events raised without a presenter are dropped, not queued.
        /// </summary>
        protected IPresentationCharacterManager presentationCharacterManager;

        /// <summary>
        /// Serialize returns this exact object, so any change to it is what gets saved. Awake,
        /// Reinit and Deserialize each replace it.
        /// </summary>
        protected PersonsPersistentData persistentData;

        /// <summary>
        /// Set when some person became Sentenced; Update removes those persons at the end of the
        /// frame, so a kill requested from inside a task update never breaks the iteration.
        /// </summary>
        protected bool cleanupSentenced;

        /// <summary>
        /// Persons are added under person.id. The create methods take that id from ProposeKey
        /// before building the person's data, so the key and the data id match.
        /// </summary>
        AutoKeyIntDictionary<Person> persons_ = new AutoKeyIntDictionary<Person>(32);

        public AutoKeyIntDictionary<Person> persons { get { return persons_; } }

        public IdleSettings idleSettings { get { return idleSettings_; } }

        /// <summary>
        /// Explicit implementation that gives persons access to the core only through the
        /// IPersonManager interface.
        /// </summary>
        IGameCore IPersonManager.gameCore { get { return gameCore; } }

        public int sportsmenCapacityLevel
        {
            get { return persistentData.sportsmenStorageLevel; }
            // No range check is made on the value; the setter only stores it and asks for a save
            // soon, so the new level is persisted.
            set
            {
                persistentData.sportsmenStorageLevel = value;
                gameCore.ScheduleSave(ScheduledSaveType.SaveSoon);
            }
        }

        #region Events bound by the presenter
        /// <summary>
        /// These events carry ids only, never Person objects. The static event handlers at the end
        /// of the class raise them, and only for persons this manager owns.
        /// </summary>
        public event Action<int, bool> CharacterSelectionEvent;
        /// <summary>
        /// Arguments are the person id, the equipment id (EquipmentData.InvalidId when there is
        /// none) and the exercise id (-1 when there is none).
        /// </summary>
        public event Action<int, int, int> CharacterRefusedExerciseEvent;
        public event Action<int, int, int> CharacterReadyToSkipExerciseEvent;
        public event Action<int, int, int> CharacterStartPendingExerciseEvent;
        /// <summary>
        /// Arguments are the person id and the equipment id; this event has no exercise argument.
        /// </summary>
        public event Action<int, int> CharacterCancelPendingExerciseEvent;
        public event Action<int> CharacterEnteredRoomEvent;
        public event Action<int> CharacterLeavingRoomEvent;
        public event Action<int> CharacterAppearanceChangedEvent;
        #endregion

        /// <summary>
        /// Only one presenter is held, so a second Subscribe replaces the first.
        /// </summary>
        [BindBridgeSubscribe]
        protected void Subscribe(IPresentationCharacterManager presenter)
        {
            presentationCharacterManager = presenter;
        }

        /// <summary>
        /// Clears the reference whichever presenter is passed in.
        /// </summary>
        [BindBridgeUnsubscribe]
        protected void Unsubscribe(IPresentationCharacterManager presenter)
        {
            presentationCharacterManager = null;
        }

        #region Selection (the base keeps no selection; the game variant overrides these)
        /// <summary>
        /// Derived from selectedCharacterId, so a variant that overrides only selectedCharacterId
        /// still gets a correct hasSelection.
        /// </summary>
        public virtual bool hasSelection
        {
            get { return selectedCharacterId != PersonData.InvalidId; }
        }

        public virtual int selectedCharacterId
        {
            get { return PersonData.InvalidId; }
        }

        public virtual bool SelectCharacterRequest(int id)
        {
            // Without a selection model only clearing the selection succeeds.
            return id == PersonData.InvalidId;
        }

        public virtual void DeselectCharacterIfSelectedRequest(int id)
        {
            // Nothing can be selected here, so there is nothing to clear.
        }

        public virtual void SetCharactersSelectionMode(bool allowSelection)
        {
            // Selection is never possible here, whatever the mode.
        }
        #endregion

        #region Visitor requests (refused unless the variant supports them)
        public virtual bool KickVisitorRequest(int id)
        {
            return false;
        }

        public virtual bool ClaimVisitorQuestRequest(PersonVisitor visitor)
        {
            return false;
        }

        public virtual bool ClaimVisitorQuestRequest(int id)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Pays to finish the person's running exercise now.
        /// </summary>
        public virtual void SkipExerciseRequest(int id)
        {
            // An unknown id is ignored without any report.
            Person person = GetPerson(id);
            if (person != null)
                person.SkipExercise();
        }

        /// <summary>
        /// Returns the new visitor's id; how the visitor is built is left to the variant.
        /// </summary>
        public abstract int CreateVisitor();

        protected void Awake()
        {
            // Runs before any subscription and before any load, so persistentData is never null
            // when events or Deserialize arrive.
            InitDefaultData();

            // These are static events shared by every manager instance, so each handler checks
            // IsMine before it acts.
            CharacterBirthEvent.Event += OnCharacterBirth;
            CharacterDeathEvent.Event += OnCharacterDeath;
            MoveCharacterEvent.Event += OnMoveCharacter;
            StopCharacterEvent.Event += OnStopCharacter;
            CharacterStartExerciseEvent.Event += OnCharacterStartExercise;
            CharacterEndedExerciseEvent.Event += OnCharacterEndedExercise;
            PlayEmoteAnimationEvent.Event += OnPlayEmoteAnimation;
            CharacterLookAtEvent.Event += OnCharacterLookAt;

            SetSelectionEvent.Event += OnSetSelection;
            // Fully qualified because this class declares instance events with the same names;
            // without the prefix the name would bind to this class's own event.
            Logic.Characters.CharacterRefusedExerciseEvent.Event += OnCharacterRefusedExercise;
            Logic.Characters.CharacterReadyToSkipExerciseEvent.Event += OnCharacterReadyToSkipExercise;
            Logic.Characters.CharacterStartPendingExerciseEvent.Event += OnCharacterStartPendingExercise;
            Logic.Characters.CharacterCancelPendingExerciseEvent.Event += OnCharacterCancelPendingExercise;
            Logic.Characters.CharacterEnteredRoomEvent.Event += OnCharacterEnteredRoom;
            Logic.Characters.CharacterLeavingRoomEvent.Event += OnCharacterLeavingRoom;
            AssistantClientSentencedEvent.Event += OnAssistantClientSentenced;
            Logic.Characters.CharacterAppearanceChangedEvent.Event += OnCharacterAppearanceChanged;
        }

        protected void OnDestroy()
        {
            // Removes every handler Awake added. Otherwise the static events would keep calling
            // into this destroyed component.
            CharacterBirthEvent.Event -= OnCharacterBirth;
            CharacterDeathEvent.Event -= OnCharacterDeath;
            MoveCharacterEvent.Event -= OnMoveCharacter;
            StopCharacterEvent.Event -= OnStopCharacter;
            CharacterStartExerciseEvent.Event -= OnCharacterStartExercise;
            CharacterEndedExerciseEvent.Event -= OnCharacterEndedExercise;
            PlayEmoteAnimationEvent.Event -= OnPlayEmoteAnimation;
            CharacterLookAtEvent.Event -= OnCharacterLookAt;

            SetSelectionEvent.Event -= OnSetSelection;
            Logic.Characters.CharacterRefusedExerciseEvent.Event -= OnCharacterRefusedExercise;
            Logic.Characters.CharacterReadyToSkipExerciseEvent.Event -= OnCharacterReadyToSkipExercise;
            Logic.Characters.CharacterStartPendingExerciseEvent.Event -= OnCharacterStartPendingExercise;
            Logic.Characters.CharacterCancelPendingExerciseEvent.Event -= OnCharacterCancelPendingExercise;
            Logic.Characters.CharacterEnteredRoomEvent.Event -= OnCharacterEnteredRoom;
            Logic.Characters.CharacterLeavingRoomEvent.Event -= OnCharacterLeavingRoom;
            AssistantClientSentencedEvent.Event -= OnAssistantClientSentenced;
            Logic.Characters.CharacterAppearanceChangedEvent.Event -= OnCharacterAppearanceChanged;
        }

        /// <summary>
        /// Ticks every person's tasks on a snapshot of the persons, then removes the sentenced ones.
        /// </summary>
        protected void Update()
        {
            // All persons in this frame get the same step.
            float deltaTime = Time.deltaTime;

            // A task may create a person during its update, and AddNewPerson would then change the
            // dictionary mid-enumeration. The array avoids that; persons created during this loop
            // are first ticked on the next frame.
            Person[] snapshot = persons.Values.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                Person person = snapshot[i];
                // Skipping Sentenced persons stops one killed earlier in this frame, even by
                // another person's task, from running its task again before removal.
                if (person.personManager != null && person.data.state != PersonState.Sentenced)
                    person.UpdateTask(deltaTime);
            }

            // Runs only after the whole loop, so removal never happens while the snapshot is being
            // walked.
            if (cleanupSentenced)
                CleanupSentenced();
        }

        #region Persons
        public Person GetPerson(int id)
        {
            Person person;
            // Returns null for an unknown id; every caller here checks for that.
            return persons.TryGetValue(id, out person) ? person : null;
        }

        /// <summary>
        /// Changes the state and tells the person; setting the state it already has does nothing.
        /// </summary>
        public void SetCharacterState(Person person, PersonState state)
        {
            // Example: Idle to Idle returns at once, so OnStateChanged is never told of a change
            // that did not happen.
            PersonState oldState = person.data.state;
            if (oldState == state)
                return;

            // The data is updated before the person is told, so OnStateChanged already sees the
            // new state in person.data.
            person.data.state = state;
            person.OnStateChanged(oldState, state);
        }

        /// <summary>
        /// Marks the person Sentenced; it is removed (with its saved data) at the end of the next
        /// update.
        /// </summary>
        public void KillCharacterRequest(int id)
        {
            Person person = GetPerson(id);
            // A second kill of the same person does nothing, so state-change handling is not
            // triggered twice.
            if (person != null && person.data.state != PersonState.Sentenced)
            {
                SetCharacterState(person, PersonState.Sentenced);
                cleanupSentenced = true;
            }
        }

        void CleanupSentenced()
        {
            // Cleared first, so a kill requested while cleaning up sets it again and is handled on
            // a later frame.
            cleanupSentenced = false;

            // Scans all persons instead of keeping a list. Persons that reached Sentenced through
            // SetCharacterState directly are removed too, but only on a frame when the flag is
            // set.
            Person[] sentenced = persons.Values.Where(p => p.data.state == PersonState.Sentenced).ToArray();
            foreach (Person person in sentenced)
            {
                // Deselects while the person is still in the dictionary, so a variant's selection
                // code can still look it up.
                DeselectCharacterIfSelectedRequest(person.id);
                persons.Remove(person.id);
                // Removing the data from the saved list is what stops the person from coming back
                // on the next load.
                persistentData.personsData.Remove(person.data);
                person.Destroy();
            }

            // One save for the whole batch, and none when nothing was removed.
            if (sentenced.Length > 0)
                gameCore.ScheduleSave(ScheduledSaveType.SaveSoon);
        }

        /// <summary>
        /// Sends the selected character (or any idle one) walking to the given floor cell.
        /// </summary>
        public bool MoveCharacterRequest(int id, RoomCoordinates coordinates)
        {
            Person person = GetPerson(id);
            // Fails for an unknown id, for null coordinates, or when the person cannot take a new
            // task right now; otherwise it returns whatever SetTask reports.
            if (person == null || coordinates == null || !person.canSetTask)
                return false;

            return person.SetTask(new TaskGoto(person, new CharacterDestination(coordinates), false));
        }

        public QuestStage? GetQuestStage(int id)
        {
            Person person = GetPerson(id);
            // Null both for an unknown id and when the person has no quest stage.
            return person != null ? person.GetQuestStage() : null;
        }

        public bool IsAssistantClient(int id)
        {
            return GetPerson(id) is PersonAssistantClient;
        }

        public VisitorQuestObjectiveData GetVisitorQuestCurrentObjectiveData(int id)
        {
            // Visitors answer from their own quest. Assistants look up the visitor quest stored
            // under their id. Any other person type gets null.
            PersonVisitor visitor = GetPerson(id) as PersonVisitor;
            if (visitor == null)
            {
                // An assistant in training: its level-up quest is kept under its id.
                Logic.Quests.VisitorQuestLogic quest = GetPerson(id) is PersonAssistant ? gameCore.quests.visitorQuests.GetVisitorQuest(id) : null;
                return quest != null && quest.currentObjective != null ? quest.currentObjective.GetData() : null;
            }
            if (visitor.visitorQuest == null)
                return null;
            return visitor.GetVisitorQuestCurrentObjectiveData();
        }

        /// <summary>
        /// Shows a short text over the person's head.
        /// </summary>
        public void ShowHint(Person person, string text)
        {
            // Does nothing when no presenter is bound or the person is null.
            if (presentationCharacterManager != null && person != null)
                presentationCharacterManager.ShowHintOverheadUIIcon(person.id, text);
        }

        /// <summary>
        /// Registers a new person's data and logic and starts it (birth event, entering walk).
        /// </summary>
        T AddNewPerson<T>(T person, bool needEnterTask) where T : Person
        {
            // Order: saved data first, then the dictionary, then OnPostCreate. The person is
            // therefore findable by id while its start-up runs, and it is saved on this same
            // frame.
            persistentData.personsData.Add(person.data);
            persons.Add(person.id, person);
            person.OnPostCreate(needEnterTask);
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return person;
        }
        #endregion

        #region Sportsmen
        public PersonSportsman[] GetSportsmen()
        {
            // OfType also matches subclasses of PersonSportsman.
            return persons.Values.OfType<PersonSportsman>().ToArray();
        }

        /// <summary>
        /// Counts sportsmen of the type (any type when null), in the room (any room when null) and
        /// in one of the states (any state when none given).
        /// </summary>
        public int GetSportsmanCount(SportsmanType? sportsmanType, string roomName, params PersonState[] states)
        {
            // FindSportsmen is lazy, so the filter runs only when Count enumerates it.
            return FindSportsmen(sportsmanType, roomName, states).Count();
        }

        public PersonSportsman GetSportsman(SportsmanType? sportsmanType, string roomName, params PersonState[] states)
        {
            return FindSportsmen(sportsmanType, roomName, states).FirstOrDefault();
        }

        IEnumerable<PersonSportsman> FindSportsmen(SportsmanType? sportsmanType, string roomName, PersonState[] states)
        {
            // Example: a null type, room "Gym" and no states matches every sportsman whose room
            // name is "Gym", whatever its type or state.
            return persons.Values.OfType<PersonSportsman>().Where(s =>
                (sportsmanType == null || s.sportsmanType == sportsmanType.Value)
                && (roomName == null || s.roomName == roomName)
                && (states == null || states.Length == 0 || states.Contains(s.state)));
        }

        public int CreateSportsman(SportsmanType sportsmanType, PersonAppearance.Gender gender, string name, bool needEnteringState)
        {
            PersonAppearance appearance = new PersonAppearance();
            // Gender is set after randomizing, and the generated name follows that forced gender.
            RandomizeAppearance(ref appearance, PersonAppearance.ViewType.SportClub);
            appearance.gender = gender;

            return DoCreateSportsman(sportsmanType, appearance, name ?? GenerateRandomName(gender, true), needEnteringState);
        }

        /// <summary>
        /// Makes a sportsman who looks like the given person (a visitor who became a sportsman).
        /// </summary>
        public int CreateSportsman(SportsmanType sportsmanType, PersonAppearance appearance, string name)
        {
            // A copy is taken so later changes to the sportsman's look never change the source
            // person's appearance object.
            PersonAppearance copy = CopyAppearance(appearance);
            return DoCreateSportsman(sportsmanType, copy, name ?? GenerateRandomName(copy.gender, true), true);
        }

        int DoCreateSportsman(SportsmanType sportsmanType, PersonAppearance appearance, string name, bool needEnteringState)
        {
            int id = persons.ProposeKey();
            // Every sportsman is placed in the SportClub room and starts at level 1.
            string roomName = gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub);

            PersonSportsmanData data = new PersonSportsmanData(id, 1, roomName, sportsmanType);
            data.name = name;
            data.appearance = appearance;
            // data.appearance is non-null here, so the method only dresses it and never replaces
            // it.
            UpdateSportsmanAppearance(ref data.appearance, sportsmanType);

            AddNewPerson(new PersonSportsman(this, data), needEnteringState);
            return id;
        }

        /// <summary>
        /// Sends up to count free sportsmen of the type away; returns how many leave.
        /// </summary>
        public int RemoveSportsmen(SportsmanType sportsmanType, int count)
        {
            // Idle, ExerciseComplete and Entering count as free. Example: 5 free and count 3 sends
            // the first 3 in dictionary order away and returns 3; count 10 returns 5; a negative
            // count sends none.
            PersonSportsman[] leaving = FindSportsmen(sportsmanType, null, new[] { PersonState.Idle, PersonState.ExerciseComplete, PersonState.Entering })
                .Take(Math.Max(0, count))
                .ToArray();

            foreach (PersonSportsman sportsman in leaving)
                SetCharacterState(sportsman, PersonState.Leaving);

            if (leaving.Length > 0)
                gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            return leaving.Length;
        }

        /// <summary>
        /// Dresses the person as a sportsman of the type: sport-club look and the type's sport
        /// costume on torso and legs (types past the last costume wear the last one).
        /// </summary>
        public void UpdateSportsmanAppearance(ref PersonAppearance appearance, SportsmanType sportsmanType)
        {
            // Because the parameter is ref, the caller's variable receives the new object when it
            // was null.
            if (appearance == null)
                RandomizeAppearance(ref appearance, PersonAppearance.ViewType.SportClub);

            int costumes = DataTables.instance.sportCostumes != null ? DataTables.instance.sportCostumes.Length : 0;
            // Example: with 4 sport costumes, type 6 wears index 3. With no costume table, the raw
            // type number is used.
            int costume = costumes > 0 ? Math.Min((int)sportsmanType, costumes - 1) : (int)sportsmanType;

            EnsureBodyParts(appearance);
            appearance.viewType = PersonAppearance.ViewType.SportClub;
            appearance.bodyType = PersonAppearance.BodyType.Strong;
            appearance.visibleMood = PersonAppearance.VisibleMood.Good;
            appearance.bodyParts[(int)PersonAppearance.BodyPart.PartType.Torso].clothesIdx = costume;
            appearance.bodyParts[(int)PersonAppearance.BodyPart.PartType.Legs].clothesIdx = costume;
        }
        #endregion

        #region Assistants
        /// <summary>
        /// A preview assistant for the hire window; it is never restored from a save.
        /// </summary>
        public int CreateTmpAssistant(PersonAppearance appearance)
        {
            // A preview has no skills and no entering walk.
            return DoCreateAssistant(appearance, AssistentHireInfo.TMP_Assistant_Name, new AssistentSkillType[0], false);
        }

        public int CreateAssistant(PersonAppearance appearance, string name, AssistentSkillType[] skillTypes)
        {
            // A null skill list is stored as an empty array, so later code never sees null.
            return DoCreateAssistant(appearance, name, skillTypes ?? new AssistentSkillType[0], true);
        }

        int DoCreateAssistant(PersonAppearance appearance, string name, AssistentSkillType[] skillTypes, bool needEnterTask)
        {
            int id = persons.ProposeKey();

            PersonAssistantData data = new PersonAssistantData(id, 1, gameCore.roomManager.GetRoomNameOfType(RoomType.Club));
            data.name = name;
            data.appearance = CopyAppearance(appearance);
            data.skillTypes = skillTypes;
            data.experience = 0;
            data.assistantState = AssistantState.Idle;
            // Starts with no clients.
            data.workData = new AssistantWorkData { clients = new int[0] };

            AddNewPerson(new PersonAssistant(this, data), needEnterTask);
            return id;
        }

        /// <summary>
        /// A client an assistant trains: it trains the exercise until the duration has passed.
        /// </summary>
        public int CreateAssistantClient(string assistantName, Exercise exercise, TimeSpan duration)
        {
            int id = persons.ProposeKey();

            PersonAssistantClientData data = new PersonAssistantClientData(id, 1, gameCore.roomManager.GetRoomNameOfType(RoomType.Club));
            RandomizeAppearance(ref data.appearance, PersonAppearance.ViewType.Gym);
            data.name = GenerateRandomName(data.appearance.gender, true);
            data.assistantName = assistantName;
            data.workoutExercise = exercise;
            // The end time is an absolute UTC time, so it keeps counting while the game is closed.
            // A negative duration gives an end time already in the past.
            data.exerciseEndTime = DateTime.UtcNow + duration;

            AddNewPerson(new PersonAssistantClient(this, data), true);
            return id;
        }
        #endregion

        #region Appearance and names
        /// <summary>
        /// Picks a body from the member bodies suited to the player's level (gender, race, body
        /// type, meshes) and random clothes from the costumes.
        /// </summary>
        public void RandomizeAppearance(ref PersonAppearance appearance, PersonAppearance.ViewType viewType)
        {
            if (appearance == null)
                appearance = new PersonAppearance();
            EnsureBodyParts(appearance);

            // Level 1 is used when there is no player profile.
            int level = playerProfile != null ? playerProfile.level : 1;
            MemberBody[] bodies = DataTables.instance.memberBodies != null ? DataTables.instance.memberBodies.Values.ToArray() : new MemberBody[0];
            // Example: at level 7, bodies with ranges 1–5 and 5–10 leave only the second. When no
            // body fits the level, any body may be chosen.
            MemberBody[] suited = bodies.Where(b => b.playerLevelMin <= level && level <= b.playerLevelMax).ToArray();
            if (suited.Length == 0)
                suited = bodies;

            if (suited.Length > 0)
            {
                MemberBody body = suited[UnityEngine.Random.Range(0, suited.Length)];
                // The table's numbers are cast straight to the enums.
                appearance.gender = (PersonAppearance.Gender)body.sex;
                appearance.race = (PersonAppearance.Race)body.race;
                appearance.bodyType = (PersonAppearance.BodyType)body.bodyType;
                appearance.bodyParts[(int)PersonAppearance.BodyPart.PartType.Head].meshIdx = body.headMesh;
                appearance.bodyParts[(int)PersonAppearance.BodyPart.PartType.Torso].meshIdx = body.topMesh;
                appearance.bodyParts[(int)PersonAppearance.BodyPart.PartType.Legs].meshIdx = body.bottomMesh;
            }
            else
            {
                // With no body table, gender, race and body type are drawn from all enum values,
                // and meshes keep their current values.
                appearance.gender = RandomEnum<PersonAppearance.Gender>();
                appearance.race = RandomEnum<PersonAppearance.Race>();
                appearance.bodyType = RandomEnum<PersonAppearance.BodyType>();
            }

            int costumesCount = DataTables.instance.costumes != null ? DataTables.instance.costumes.Length : 0;
            foreach (PersonAppearance.BodyPart part in appearance.bodyParts)
                part.clothesIdx = costumesCount > 0 ? UnityEngine.Random.Range(0, costumesCount) : 0;

            appearance.visibleMood = PersonAppearance.VisibleMood.Good;
            appearance.viewType = viewType;
        }

        /// <summary>
        /// "First Last" from the name tables of the gender; unique avoids the names persons
        /// already have, as far as the tables allow.
        /// </summary>
        public string GenerateRandomName(PersonAppearance.Gender gender, bool unique = true)
        {
            bool male = gender == PersonAppearance.Gender.Male;
            PersonName[] firstNames = NamesOf(male ? DataTables.instance.personFirstNamesMale : DataTables.instance.personFirstNamesFemale);
            PersonName[] lastNames = NamesOf(male ? DataTables.instance.personLastNamesMale : DataTables.instance.personLastNamesFemale);

            // Example: 20 first names and 30 last names allow 600 random tries. Draws can repeat,
            // so uniqueness is not guaranteed, and after the last try the last name drawn is
            // returned even if it is taken.
            int attempts = unique ? Math.Max(1, firstNames.Length * Math.Max(1, lastNames.Length)) : 1;
            string name = string.Empty;
            for (int i = 0; i < attempts; i++)
            {
                string first = firstNames.Length > 0 ? firstNames[UnityEngine.Random.Range(0, firstNames.Length)].name : string.Empty;
                string last = lastNames.Length > 0 ? lastNames[UnityEngine.Random.Range(0, lastNames.Length)].name : string.Empty;
                // Trim drops the separating space when one table is empty; with both tables empty
                // the result is empty.
                name = (first + " " + last).Trim();

                // Each try compares against the names of all current persons.
                if (!unique || !persons.Values.Any(p => p.data.name == name))
                    break;
            }
            return name;
        }

        static PersonName[] NamesOf(Dictionary<int, PersonName> names)
        {
            // A missing table counts as empty.
            return names != null ? names.Values.ToArray() : new PersonName[0];
        }

        static T RandomEnum<T>()
        {
            Array values = Enum.GetValues(typeof(T));
            // Range's upper bound is exclusive for ints, so every enum value can be picked.
            return (T)values.GetValue(UnityEngine.Random.Range(0, values.Length));
        }

        static void EnsureBodyParts(PersonAppearance appearance)
        {
            // Parts are indexed by (int)PartType, so the array must have at least one slot per
            // part type. A shorter array grows and keeps its existing parts; a longer one is left
            // as it is.
            int count = Enum.GetValues(typeof(PersonAppearance.BodyPart.PartType)).Length;
            if (appearance.bodyParts == null || appearance.bodyParts.Length < count)
            {
                PersonAppearance.BodyPart[] parts = new PersonAppearance.BodyPart[count];
                for (int i = 0; i < count; i++)
                    parts[i] = appearance.bodyParts != null && i < appearance.bodyParts.Length && appearance.bodyParts[i] != null ? appearance.bodyParts[i] : new PersonAppearance.BodyPart();
                appearance.bodyParts = parts;
            }
        }

        /// <summary>
        /// A deep copy: the new appearance shares no BodyPart objects with the source. A null
        /// source gives a default appearance with a full set of parts.
        /// </summary>
        static PersonAppearance CopyAppearance(PersonAppearance source)
        {
            PersonAppearance copy = new PersonAppearance();
            if (source != null)
            {
                copy.gender = source.gender;
                copy.race = source.race;
                copy.visibleMood = source.visibleMood;
                copy.bodyType = source.bodyType;
                copy.viewType = source.viewType;
                if (source.bodyParts != null)
                {
                    copy.bodyParts = source.bodyParts
                        .Select(p => p == null ? new PersonAppearance.BodyPart() : new PersonAppearance.BodyPart { meshIdx = p.meshIdx, clothesIdx = p.clothesIdx })
                        .ToArray();
                }
            }
            EnsureBodyParts(copy);
            return copy;
        }
        #endregion

        #region Persistence
        public string propertyName
        {
            // The name comes from the data type, so renaming that type changes the key under which
            // it is saved.
            get { return propertyType.Name; }
        }

        public Type propertyType
        {
            get { return typeof(PersonsPersistentData); }
        }

        public void InitDefaultData()
        {
            persistentData = new PersonsPersistentData
            {
                personsData = new List<PersonData>(),
                sportsmenStorageLevel = 0
            };
        }

        public bool Deserialize(object obj)
        {
            // No saved data keeps the defaults set in Awake and still counts as success; data of
            // another type is rejected.
            if (obj == null)
                return true;
            if (!(obj is PersonsPersistentData))
                return false;

            // The loaded object is adopted as it is, so it becomes the one Serialize returns
            // later.
            persistentData = (PersonsPersistentData)obj;
            if (persistentData.personsData == null)
                persistentData.personsData = new List<PersonData>();
            return true;
        }

        public object Serialize()
        {
            return persistentData;
        }

        public void OnPreLoad()
        {
            // Loading replaces whatever persons exist.
            persons.Clear();
        }

        public abstract void OnLoaded(bool success);

        /// <summary>
        /// Passing TimeSpan.Zero places each person back without spending time. The second loop
        /// then spends the whole time away as one step in seconds; for example, two hours gives
        /// 7200. Unlike Update, Sentenced persons are not skipped here.
        /// </summary>
        public virtual void OnPostLoad(TimeSpan timePassedSinceSave)
        {
            // Every person is back in the world before any spends the time away, so no task walks
            // to a person whose actor is not created yet.
            foreach (Person person in persons.Values.ToArray())
                person.OnPostLoad(TimeSpan.Zero);
            foreach (Person person in persons.Values.ToArray())
                person.UpdateTask((float)timePassedSinceSave.TotalSeconds);
        }

        public void OnLoadSkipped()
        {
            // A skipped load leaves the club empty, as if it were new.
            Reinit();
        }

        /// <summary>
        /// Back to an empty club: no persons data, first sportsmen capacity level.
        /// </summary>
        protected virtual void Reinit()
        {
            // This resets the data only; the persons dictionary is not cleared here.
            InitDefaultData();
            cleanupSentenced = false;
        }
        #endregion

        #region Static character events forwarded to the presenter
        bool IsMine(Person person)
        {
            // Reference equality on the owner. Every manager receives every person's static
            // events, so this keeps one manager from driving another's presenter.
            return person != null && ReferenceEquals(person.personManager, this);
        }

        void OnCharacterBirth(Person person, bool restored, CharacterDestination spawnDestination)
        {
            // A person saved while still walking in never reported a position: it comes back where it spawned.
            if (spawnDestination.mode == CharacterDestination.Mode.Coordinates && spawnDestination.coordinates == null)
                spawnDestination = new CharacterDestination(person.spawnRoomZoneName);
            if (IsMine(person) && presentationCharacterManager != null)
                presentationCharacterManager.CreateCharacterRequest(person.id, person, spawnDestination);
        }

        void OnCharacterDeath(int id)
        {
            // Death carries only an id, so this forwards every death without the ownership check.
            if (presentationCharacterManager != null)
                presentationCharacterManager.DestroyCharacterRequest(id);
        }

        void OnMoveCharacter(Person person, CharacterDestination destination, bool run, int priorityDelta, Action<int, bool> onComplete)
        {
            if (IsMine(person) && presentationCharacterManager != null)
                presentationCharacterManager.MoveCharacterRequest(person.id, destination, run, priorityDelta, onComplete);
        }

        void OnStopCharacter(Person person)
        {
            if (IsMine(person) && presentationCharacterManager != null)
                presentationCharacterManager.StopCharacterRequest(person.id);
        }

        void OnCharacterStartExercise(Person person, bool restored, Logic.Estate.Equipment equipment, Exercise exercise, float speed)
        {
            // Nothing is sent when the exercise is null.
            if (IsMine(person) && presentationCharacterManager != null && exercise != null)
                presentationCharacterManager.StartExerciseRequest(person.id, IdOf(equipment), exercise.tier, exercise.characterAnimation, speed);
        }

        void OnCharacterEndedExercise(Person person, Logic.Estate.Equipment equipment, Exercise exercise, bool skipped)
        {
            if (IsMine(person) && presentationCharacterManager != null)
                presentationCharacterManager.EndExerciseRequest(person.id, IdOf(equipment), exercise, skipped);
        }

        void OnPlayEmoteAnimation(Person person, AnimationSocial animationId, int loopCount, bool rotateTowardsCamera, Action onComplete)
        {
            if (IsMine(person) && presentationCharacterManager != null)
                presentationCharacterManager.PlayEmoteAnimationRequest(person.id, animationId, loopCount, rotateTowardsCamera, onComplete);
        }

        void OnCharacterLookAt(Person person, CharacterDestination lookAtDestination, Action onComplete)
        {
            if (IsMine(person) && presentationCharacterManager != null)
                presentationCharacterManager.PersonLookAtRequest(person.id, lookAtDestination, onComplete);
        }
        #endregion

        #region Static character events raised as the presenter's events
        /// <summary>
        /// Missing equipment maps to EquipmentData.InvalidId and a missing exercise maps to -1, so
        /// presenter handlers always receive an int.
        /// </summary>
        static int IdOf(Logic.Estate.Equipment equipment)
        {
            return equipment != null ? equipment.id : EquipmentData.InvalidId;
        }

        static int IdOf(Exercise exercise)
        {
            return exercise != null ? exercise.id : -1;
        }

        void OnSetSelection(Person person, bool selected)
        {
            if (IsMine(person) && CharacterSelectionEvent != null)
                CharacterSelectionEvent(person.id, selected);
        }

        void OnCharacterRefusedExercise(Person person, Logic.Estate.Equipment equipment, Exercise exercise)
        {
            if (IsMine(person) && CharacterRefusedExerciseEvent != null)
                CharacterRefusedExerciseEvent(person.id, IdOf(equipment), IdOf(exercise));
        }

        void OnCharacterReadyToSkipExercise(Person person, Logic.Estate.Equipment equipment, Exercise exercise)
        {
            if (IsMine(person) && CharacterReadyToSkipExerciseEvent != null)
                CharacterReadyToSkipExerciseEvent(person.id, IdOf(equipment), IdOf(exercise));
        }

        void OnCharacterStartPendingExercise(Person person, Logic.Estate.Equipment equipment, Exercise exercise)
        {
            if (IsMine(person) && CharacterStartPendingExerciseEvent != null)
                CharacterStartPendingExerciseEvent(person.id, IdOf(equipment), IdOf(exercise));
        }

        void OnCharacterCancelPendingExercise(Person person, Logic.Estate.Equipment equipment)
        {
            if (IsMine(person) && CharacterCancelPendingExerciseEvent != null)
                CharacterCancelPendingExerciseEvent(person.id, IdOf(equipment));
        }

        void OnCharacterEnteredRoom(Person person)
        {
            if (IsMine(person) && CharacterEnteredRoomEvent != null)
                CharacterEnteredRoomEvent(person.id);
        }

        void OnCharacterLeavingRoom(Person person)
        {
            if (IsMine(person) && CharacterLeavingRoomEvent != null)
                CharacterLeavingRoomEvent(person.id);
        }

        void OnAssistantClientSentenced(PersonAssistantClient client)
        {
            // A sentenced assistant client is reported to the presenter as leaving the room, with
            // the same ownership check.
            OnCharacterLeavingRoom(client);
        }

        void OnCharacterAppearanceChanged(Person person)
        {
            if (IsMine(person) && CharacterAppearanceChangedEvent != null)
                CharacterAppearanceChangedEvent(person.id);
        }
        #endregion
    }
}
