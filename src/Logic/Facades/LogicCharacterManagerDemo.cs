using UnityEngine;
using System;
using Data.Person;
using Data.Quests;
using Logic.Quests;
using Data.Room;
using Logic.Serialization;


namespace Logic.Facades
{
/// <summary>
/// Demo variant: the spawn timer is kept running but Update never creates visitors, and visitors
/// made here carry no quest.
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("Kingdom/Logic/Facades/Logic Character Manager Demo")]
public class LogicCharacterManagerDemo : LogicCharacterManagerBase
{
	float visitorSpawnCheckTime;

	[Header("Visitors settings")]
	[Tooltip("Visitors spawn rate (in seconds)")]
	public float visitorSpawnRate = 2.0f;

	protected void Awake()
	{
		base.Awake();

		visitorSpawnCheckTime = initialVisitorSpawnCheckTime;
	}

	protected void Update()
	{
		float deltaTime = Time.deltaTime;

		visitorSpawnCheckTime -= deltaTime;
		if (visitorSpawnCheckTime <= 0.0f)
		{
			// The timer restarts from the full spawn rate rather than carrying the overshoot, so
			// one spawn check per period happens at most even after a long frame.
			visitorSpawnCheckTime = visitorSpawnRate;
		}

		base.Update();
	}

	public override int CreateVisitor()
	{
		int id = persons.ProposeKey();

		// The quest argument is null, so this visitor has no quest logic to complete or claim.
		Data.Person.PersonVisitorData personData = new Data.Person.PersonVisitorData(id, 100, gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.Club), null);

		// The data is registered in the save list before the logic object exists, so a save
		// scheduled later in this method already includes it.
		persistentData.personsData.Add(personData);

        RandomizeAppearance(ref personData.appearance, PersonAppearance.ViewType.Gym);

		personData.name = GenerateRandomName(personData.appearance.gender, true);
		// Body type is forced after randomizing, overriding whatever RandomizeAppearance chose.
		personData.appearance.bodyType = PersonAppearance.BodyType.Fat;

		Logic.Characters.PersonVisitor person = new Logic.Characters.PersonVisitor(this, personData, null);
		persons.Add(id, person);

		person.OnPostCreate(true);

		// Saving on this frame keeps the freshly proposed id and its data persisted together.
		gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

		return id;
	}

    protected override void Reinit()
	{
		base.Reinit();

		visitorSpawnCheckTime = initialVisitorSpawnCheckTime;
	}

	public override void OnLoaded(bool success)
	{
		if (success)
		{
			// Every loaded person gets an end time of DateTime.MaxValue, so no exercise is treated
			// as finished offline in this variant.
			foreach (Data.Person.PersonData personData in persistentData.personsData)
			{
				// in current build it's impossible to collect reward offline because we have no other exercises other than quests.
				// in future versions we'll need to calculate that [on citizen or by some global game core logic]
				personData.exerciseEndTime = DateTime.MaxValue;

				// Visitor data section start
				if (personData is Data.Person.PersonVisitorData)
				{
					Data.Person.PersonVisitorData personVisitorData = personData as Data.Person.PersonVisitorData;

					// now create a visitor
					Logic.Characters.PersonVisitor person = new Logic.Characters.PersonVisitor(this, personVisitorData, null);
					persons.Add(personVisitorData.id, person);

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

				// Assistant data section start
				else if (personData is Data.Person.PersonAssistantData)
				{
					Data.Person.PersonAssistantData personAssistantData = personData as Data.Person.PersonAssistantData;

					// now create a trainer
					Logic.Characters.PersonAssistant person = new Logic.Characters.PersonAssistant(this, personAssistantData);
					persons.Add(personAssistantData.id, person);
				}
				// Assistant data section end

				// Assistant data section start
				else if (personData is Data.Person.PersonAssistantClientData)
				{
					Data.Person.PersonAssistantClientData personAssistantData = personData as Data.Person.PersonAssistantClientData;

					// now create a trainer client
					Logic.Characters.PersonAssistantClient person = new Logic.Characters.PersonAssistantClient(this, personAssistantData);
					persons.Add(personAssistantData.id, person);
				}
				// Assistant data section end
			}

            // OnLoaded runs only after every person is in the dictionary, so each one can look up
            // any other.
            foreach (Logic.Characters.Person person in persons.Values)
			{
				person.OnLoaded();
                if (person.data.state == PersonState.Sentenced)
                    cleanupSentenced = true;
			}
		}
		else
		{
			// A failed load drops all live persons and resets timers instead of keeping a partial
			// state.
			persons.Clear();
			Reinit();
		}
	}

    /// <summary>
    /// The elapsed time is ignored and TimeSpan.Zero is passed, so no offline progress is
    /// simulated.
    /// </summary>
    public override void OnPostLoad(TimeSpan timePassedSinceSave)
    {
        foreach (Logic.Characters.Person person in persons.Values)
        {
            person.OnPostLoad(TimeSpan.Zero);
        }
    }
}
}
