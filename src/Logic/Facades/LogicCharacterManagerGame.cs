/*
 * Runs the game-mode character roster: a countdown spawns visitors while the number of visitor
 * quests stays below the club's capacity, and a single id field tracks which character is
 * selected. Player requests to select, deselect, kick, claim a visitor quest or skip an exercise
 * arrive as overrides and act on the persons dictionary. Awake subscribes to equipment-selection
 * and room-deactivation events, which OnDestroy unsubscribes; equipment selection is turned into
 * selection changes or a goto task for the selected person. On a successful load, saved person
 * data is pruned, rebuilt into runtime persons by data type, and then each person and the
 * assistants get their post-load calls.
 */
using UnityEngine;
using System;
using Bridge;
using Data.Person;
using Data.Quests;
using Data.Room;
using Data.Estate;
using Data;
using Core;
using Logic.Serialization;
using Logic.Estate;
using Logic.Quests;
using Logic.Rooms;

namespace Logic.Facades
{
[AddComponentMenu("Kingdom/Logic/Facades/Logic Character Manager Game")]
[DisallowMultipleComponent]
public class LogicCharacterManagerGame : LogicCharacterManagerBase
{
	/// <summary>
	/// Counts down in seconds; when it reaches zero it resets to visitorSpawnRate and a spawn is
	/// attempted, so with a rate of 2 and 0.5 s frames a check happens every fourth frame.
	/// </summary>
	float visitorSpawnCheckTime;
	[Header("Visitors settings")]
	[Tooltip("Visitors spawn rate (in seconds)")]
	public float visitorSpawnRate = 2.0f;

	/// <summary>
	/// Holds InvalidId when nothing is selected; only SelectCharacterRequest, DoDeselectIfSelected
	/// and Reinit write it.
	/// </summary>
	int selectedCharacterId_ = PersonData.InvalidId;
    /// <summary>
    /// When false, SelectCharacterRequest refuses everything, including the InvalidId request that
    /// clears the selection.
    /// </summary>
    bool characterSelectionEnabled = true;

    public override bool hasSelection
    {
        get
        {
			return selectedCharacterId_ != PersonData.InvalidId;
		}
    }

    public override int selectedCharacterId
    {
        get
        {
            return selectedCharacterId_;
        }
    }

	/// <summary>
	/// Ids with no person are ignored, and the saved data is written only when position or heading
	/// actually changed.
	/// </summary>
	[BindBridgeEvent("onCharacterPositionUpdated")]
	void OnCharacterPositionUpdated(int id, RoomCoordinates position, float heading)
	{
		Logic.Characters.Person person = GetPerson(id);
		if (person != null)
		{
			if (person.data.position != position || person.data.heading != heading)
			{
				person.data.position = position;
				person.data.heading = heading;
			}
		}
	}

	protected void Awake()
	{
		base.Awake();

		EquipmentSelectionEvent.Event += new Action<Logic.Estate.Equipment, bool>(OnEquipmentSelectionEvent);
		RoomDeactivatedEvent.Event += new Action<string>(OnRoomDeactivatedEvent);

		visitorSpawnCheckTime = initialVisitorSpawnCheckTime;
	}

	protected void OnDestroy()
	{
		base.OnDestroy();

		// Removing a freshly built delegate works because delegate equality compares target and
		// method, not instance.
		EquipmentSelectionEvent.Event -= new Action<Logic.Estate.Equipment, bool>(OnEquipmentSelectionEvent);
		RoomDeactivatedEvent.Event -= new Action<string>(OnRoomDeactivatedEvent);
	}

	protected void Update()
	{
		float deltaTime = Time.deltaTime;

		visitorSpawnCheckTime -= deltaTime;
		if (visitorSpawnCheckTime <= 0.0f)
		{
			visitorSpawnCheckTime = visitorSpawnRate;
			// The timer resets on every expiry whether or not a visitor spawns; with a capacity of
			// 5 and 5 visitor quests, no visitor appears until a quest goes away.
			if (gameCore.quests.visitorQuests.quests.Count < gameCore.roomManager.roomCapacity.GetStyleCapacity(gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.Club)))
			{
				CreateVisitor();
			}
		}

		base.Update();
	}

	public override int CreateVisitor()
	{
		// The same id keys the person, the visitor quest data and the quest, which lets OnLoaded
		// find the quest again through GetVisitorQuest.
		int id = persons.ProposeKey();

		Data.Quests.VisitorQuestData questData = new Data.Quests.VisitorQuestData(id);

		Logic.Quests.VisitorQuestLogic quest = gameCore.quests.NewVisitorQuest(questData);

		Data.Person.PersonVisitorData personData = new Data.Person.PersonVisitorData(id, 100, gameCore.roomManager.GetRoomNameOfType(RoomType.Club), questData);

		persistentData.personsData.Add(personData);

		// Appearance is passed by ref so the data's own field is filled; the body type is then
		// forced to Fat whatever was randomized.
		RandomizeAppearance(ref personData.appearance, PersonAppearance.ViewType.Gym);

		personData.name = GenerateRandomName(personData.appearance.gender, true);
		personData.appearance.bodyType = PersonAppearance.BodyType.Fat;

		Logic.Characters.PersonVisitor person = new Logic.Characters.PersonVisitor(this, personData, quest);
		persons.Add(id, person);

		person.OnPostCreate(true);

		// Saves this frame so the new visitor and its quest are persisted right away.
		gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

		return id;
	}

    public override bool SelectCharacterRequest(int id)
	{
        if (!characterSelectionEnabled)
            return false;

		// The previous selection is resolved before selectedCharacterId_ changes so it can still
		// receive its deselect event.
		int currentSelectionId = selectedCharacterId_;
		Logic.Characters.Person currentPerson = null;
		Logic.Characters.Person newPerson = null;

		if (currentSelectionId != PersonData.InvalidId)
			persons.TryGetValue(currentSelectionId, out currentPerson);

		// Passing InvalidId clears the selection and always returns true; the person it was on
		// gets the deselect event.
		if (id == PersonData.InvalidId)
		{
			if (currentPerson != null)
				DoDeselectIfSelected(currentPerson);
			selectedCharacterId_ = PersonData.InvalidId;
		}
		else if (currentSelectionId == PersonData.InvalidId || id != selectedCharacterId_)
		{
			// Refused in equipment edit mode, for unknown ids and for non-selectable persons; the
			// selection is left as it was. Re-selecting the current id skips both branches, leaves
			// newPerson null and returns true with no events.
			if (!gameCore.equipmentManager.isInEditMode && persons.TryGetValue(id, out newPerson) && newPerson.isSelectable)
			{
				selectedCharacterId_ = id;
			}
			else
				return false;
		}

		// newPerson is only set when a different character was just selected.
		if (newPerson != null)
		{
			Logic.Characters.PersonVisitor visitor = newPerson as Logic.Characters.PersonVisitor;
			if (visitor != null && visitor.visitorQuest != null)
			{
				visitor.visitorQuest.WasSeen();

				// A visitor whose exercise finished but whose quest is not yet completed goes back
				// to Idle on selection; a sportsman goes Idle on any ExerciseComplete.
				if (visitor.data.state == PersonState.ExerciseComplete && !visitor.visitorQuest.completed)
				{
					SetCharacterState(newPerson, PersonState.Idle);
				}
			}

			Logic.Characters.PersonSportsman sportsman = newPerson as Logic.Characters.PersonSportsman;
			if (sportsman != null)
			{
				if (sportsman.data.state == PersonState.ExerciseComplete)
				{
					SetCharacterState(newPerson, PersonState.Idle);
				}
			}

			// The old selection gets its false event before the new one gets true, so listeners
			// never see two selected persons.
			if (currentPerson != null)
			{
				global::Core.EventSystem.StaticEvent<Logic.Characters.SetSelectionEvent.Delegate, Logic.Characters.Person, bool>.Send(currentPerson, false);
			}

			global::Core.EventSystem.StaticEvent<Logic.Characters.SetSelectionEvent.Delegate, Logic.Characters.Person, bool>.Send(newPerson, true);

			// Tasks are reset only for persons that accept tasks.
			if (newPerson.canSetTask) newPerson.ResetTasks();

			Sound.instance.VisitorSelect();
		}

		return true;
	}

	public override void DeselectCharacterIfSelectedRequest(int id)
	{
		Logic.Characters.Person person;
		// DoDeselectIfSelected does nothing unless this id is the current selection.
		if (persons.TryGetValue(id, out person))
		{
			DoDeselectIfSelected(person);
		}
	}

	public override bool KickVisitorRequest(int id)
	{
		Logic.Characters.Person person;
		if (persons.TryGetValue(id, out person))
		{
			Logic.Characters.PersonVisitor visitor = person as Logic.Characters.PersonVisitor;
			// Only visitors that can quit are kicked; other persons and unknown ids return false
			// with no save.
			if (visitor != null && visitor.canQuit)
			{
				visitor.Kick();
				gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

				PersistentCore.instance.analytics.GameEvent("Kick Visitor");
				return true;
			}
		}

		return false;
	}

	public override bool ClaimVisitorQuestRequest(Logic.Characters.PersonVisitor visitor)
    {
        if (visitor != null && visitor.visitorQuest != null && visitor.visitorQuest.completed)
        {
            // A reward that turns the visitor into a sportsman is checked against sportsman
            // capacity first; if full, the player is warned and the quest stays unclaimed.
            if (visitor.visitorQuest.reward.rewardType == QuestRewardType.BecameSportsmen)
            {
                if (!gameCore.sportsmen.CanAdd())
                {
                    presentationCharacterManager.WarnSportRoomFull();
                    return false;
                }
            }

            // The quest is claimed before the visitor quits, then the claim event is sent and a
            // save scheduled.
            visitor.visitorQuest.Claim();
            visitor.Quit();

            global::Core.EventSystem.StaticEvent<Logic.Characters.VisitorQuestClaimedRequest.Delegate, Logic.Characters.PersonVisitor>.Send(visitor);

            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            // The integer Random.Range excludes its upper bound, so the index always falls in 0 to
            // Length - 1.
            ShowHint(visitor, Data.DataTables.instance.personsPhrases[UnityEngine.Random.Range(0, Data.DataTables.instance.personsPhrases.Length)].phrase_text);
            return true;
        }
        else
            return false;
    }

    public override bool ClaimVisitorQuestRequest(int id)
    {
        Logic.Characters.Person person;
        if (persons.TryGetValue(id, out person))
        {
            Logic.Characters.PersonVisitor visitor = person as Logic.Characters.PersonVisitor;
            if (visitor != null)
            {
                return ClaimVisitorQuestRequest(visitor);
            }
        }

        return false;
    }

    public override void SkipExerciseRequest(int id)
	{
		Logic.Characters.Person person;
		if (persons.TryGetValue(id, out person))
		{
			person.SkipExercise();
		}
	}

    public override void SetCharactersSelectionMode(bool allowSelection)
    {
        // The selection is cleared before the flag is turned off, because afterwards
        // SelectCharacterRequest would refuse the clear.
        if (!allowSelection && selectedCharacterId_ != PersonData.InvalidId)
            SelectCharacterRequest(PersonData.InvalidId);
        characterSelectionEnabled = allowSelection;
    }

    protected override void Reinit()
	{
		base.Reinit();

		// Clearing the id here sends no deselect event.
		selectedCharacterId_ = PersonData.InvalidId;

		visitorSpawnCheckTime = initialVisitorSpawnCheckTime;
    }

	public override void OnLoaded(bool success)
	{
		if (success)
		{
			// Offline assistant rewards are collected from the full saved list, before the two
			// RemoveAll calls prune it.
			assistants.CollectOfflineWorkReward(persistentData.personsData);
			persistentData.personsData.RemoveAll(i => i.name == AssistentHireInfo.TMP_Assistant_Name);
			// Assistant client entries whose end time has passed, compared in UTC, are dropped
			// from saved data and get no runtime person.
			persistentData.personsData.RemoveAll(i => i is PersonAssistantClientData && i.exerciseEndTime <= DateTime.UtcNow);

			foreach (Data.Person.PersonData personData in persistentData.personsData)
			{
				// Visitor data section start
				if (personData is Data.Person.PersonVisitorData)
				{
					Data.Person.PersonVisitorData personVisitorData = personData as Data.Person.PersonVisitorData;

					// now create a visitor
					if (personVisitorData.visitorQuestData != null)
					{
						// An already registered quest for this visitor is reused; otherwise a new
						// one is built from the saved quest data, and this code does not register
						// it with gameCore.quests.
						Logic.Quests.VisitorQuestLogic quest = gameCore.quests.GetVisitorQuest(personVisitorData.visitorQuestData.visitorId);
						if (quest == null)
						{
							quest = new Logic.Quests.VisitorQuestLogic(personVisitorData.visitorQuestData, gameCore.playerProfile);
						}

						Logic.Characters.PersonVisitor person = new Logic.Characters.PersonVisitor(this, personVisitorData, quest);
						persons.Add(personVisitorData.id, person);
					}
				}
				// Visitor data section end

				// Sportsman data section start
				else if (personData is Data.Person.PersonSportsmanData)
				{
					Data.Person.PersonSportsmanData personSportsmanData = personData as Data.Person.PersonSportsmanData;

					// now create a sportsman
					Logic.Characters.PersonSportsman person = new Logic.Characters.PersonSportsman(this, personSportsmanData);
					persons.Add(personSportsmanData.id, person);

				}
				// Sportsman data section end

				// Trainer data section start
				else if (personData is Data.Person.PersonAssistantData)
				{
					Data.Person.PersonAssistantData personAssistantData = personData as Data.Person.PersonAssistantData;
					// The assistant's level-up quest is looked up among visitor quests by the
					// assistant's id and may be null.
					personAssistantData.levelUpQuest = gameCore.quests.GetVisitorQuest(personAssistantData.id);

					// now create a trainer
					Logic.Characters.PersonAssistant person = new Logic.Characters.PersonAssistant(this, personAssistantData);
					persons.Add(personAssistantData.id, person);
				}
				// Trainer data section end

				// Trainer data section start
				else if (personData is Data.Person.PersonAssistantClientData)
				{
					Data.Person.PersonAssistantClientData personAssistantData = personData as Data.Person.PersonAssistantClientData;

					// now create a trainer client
					Logic.Characters.PersonAssistantClient person = new Logic.Characters.PersonAssistantClient(this, personAssistantData);
					persons.Add(personAssistantData.id, person);
				}
				// Trainer data section end
			}

			// OnLoaded runs only after every person is constructed; any person left Sentenced sets
			// cleanupSentenced.
			foreach (Logic.Characters.Person person in persons.Values)
			{
				person.OnLoaded();
                if (person.data.state == PersonState.Sentenced)
                    cleanupSentenced = true;
            }

			// Assistants are post-processed last, once all runtime persons exist.
			assistants.OnPersonsPostLoad();
		}
		else
		{
			// On a failed load, runtime persons are dropped and Reinit resets the selection and
			// spawn timer.
			persons.Clear();
			Reinit();
		}
	}

	void OnEquipmentSelectionEvent(Logic.Estate.Equipment equipment, bool selected)
    {
        if (equipment != null)
        {
            if (equipment.isOccupied)
            {
                // Selecting occupied equipment selects its occupant; deselecting it deselects the
                // occupant only if that occupant is the current selection.
                if (selected && equipment.data.occupantCharacterId != selectedCharacterId_)
                {
                    SelectCharacterRequest(equipment.data.occupantCharacterId);
                }
                else if (!selected && equipment.data.occupantCharacterId == selectedCharacterId_)
                {
                    DeselectCharacterIfSelectedRequest(equipment.data.occupantCharacterId);
                }
            }
            else if (selected && equipment.isUsable)
            {
				Logic.Characters.Person person;
                // Selecting free usable equipment sends the selected person, if it accepts tasks,
                // to that equipment with a goto task.
                if (selectedCharacterId_ != Data.Person.PersonData.InvalidId && persons.TryGetValue(selectedCharacterId_, out person) && person.canSetTask)
                    person.SetTask(new Logic.Characters.Tasks.TaskGoto(person, new CharacterDestination(equipment, -1), true));
            }
        }
	}

    void DoDeselectIfSelected(Logic.Characters.Person person)
	{
		// Persons other than the current selection are left alone and receive no event.
		if (person.id == selectedCharacterId_)
		{
			selectedCharacterId_ = PersonData.InvalidId;

            global::Core.EventSystem.StaticEvent<Logic.Characters.SetSelectionEvent.Delegate, Logic.Characters.Person, bool>.Send(person, false);
        }
	}

	void OnRoomDeactivatedEvent(string obj)
	{
		// Every room deactivation clears the current selection, whichever room was named.
		gameCore.personManager.DeselectCharacterIfSelectedRequest(gameCore.personManager.selectedCharacterId);
	}
}
}
