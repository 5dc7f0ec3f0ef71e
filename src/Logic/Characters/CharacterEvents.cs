/*
 * Declares the character-related static events. Each class ties a nested delegate signature to
 * StaticEvent through matching generic argument types. Code elsewhere in this document raises them
 * with the static Send. For example, PersonPasserby raises CharacterBirthEvent on creation,
 * PersonSportsman raises the exercise-end and type-change events in a fixed order, and
 * TaskAssistantWork drives an assistant through move, look-at, emote and stop events.
 */
using Core.EventSystem;
using Data;
using Data.Estate;
using Data.Person;
using Data.Person.Info;
using Data.Room;
using Logic.Estate;
using Logic.Quests;
using System;

namespace Logic.Characters {
	/// <summary>
	/// restored tells listeners whether the character is new or brought back; PersonPasserby sends
	/// false on creation together with its spawn zone as spawnDestination.
	/// </summary>
	public class CharacterBirthEvent : StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination> {
		public delegate void Delegate(Person person, bool restored, CharacterDestination spawnDestination);
	}

	/// <summary>
	/// Carries only the character id, not the Person object.
	/// </summary>
	public class CharacterDeathEvent : StaticEvent<CharacterDeathEvent.Delegate, int> {
		public delegate void Delegate(int id);
	}

	public class CharacterEnteredRoomEvent : StaticEvent<CharacterEnteredRoomEvent.Delegate, Person> {
		public delegate void Delegate(Person person);
	}

	public class CharacterLeavingRoomEvent : StaticEvent<CharacterLeavingRoomEvent.Delegate, Person> {
		public delegate void Delegate(Person person);
	}

	/// <summary>
	/// TaskAssistantWork sends run false and priorityDelta -1, and its onComplete acts only when
	/// the bool result is true.
	/// </summary>
	public class MoveCharacterEvent : StaticEvent<MoveCharacterEvent.Delegate, Person, CharacterDestination, bool, int, Action<int, bool>> {
		/*! @param onComplete (personId, result) */
		public delegate void Delegate(Person person, CharacterDestination destination, bool run, int priorityDelta, Action<int, bool> onComplete);
	}

	public class SetSelectionEvent : StaticEvent<SetSelectionEvent.Delegate, Person, bool> {
		public delegate void Delegate(Person person, bool selected);
	}

	public class StopCharacterEvent : StaticEvent<StopCharacterEvent.Delegate, Person> {
		public delegate void Delegate(Person person);
	}

    public class CharacterStartPendingExerciseEvent : StaticEvent<CharacterStartPendingExerciseEvent.Delegate, Person, Estate.Equipment, Exercise> {
        public delegate void Delegate(Person person, Estate.Equipment equipment, Exercise exercise);
    }

    public class CharacterCancelPendingExerciseEvent : StaticEvent<CharacterCancelPendingExerciseEvent.Delegate, Person, Estate.Equipment> {
        public delegate void Delegate(Person person, Estate.Equipment equipment);
    }

    /// <summary>
    /// Unlike the pending-exercise events, this one carries the restored flag and a float speed.
    /// </summary>
    public class CharacterStartExerciseEvent : StaticEvent<CharacterStartExerciseEvent.Delegate, Person, bool, Estate.Equipment, Exercise, float> {
        public delegate void Delegate(Person person, bool restored, Estate.Equipment equipment, Exercise exercise, float speed);
    }

	/// <summary>
	/// PersonSportsman sends this before any sportsman type change events and before
	/// CharacterEndedExerciseEvent for the same exercise.
	/// </summary>
	public class CharacterFinishingExerciseEvent : StaticEvent<CharacterFinishingExerciseEvent.Delegate, Person, Estate.Equipment, Exercise, bool> {
		public delegate void Delegate(Person person, Estate.Equipment equipment, Exercise exercise, bool skipped);
	}

	/// <summary>
	/// Sent last in PersonSportsman.EndExercise; the equipment argument can be null if the
	/// equipment id was not found.
	/// </summary>
	public class CharacterEndedExerciseEvent : StaticEvent<CharacterEndedExerciseEvent.Delegate, Person, Estate.Equipment, Exercise, bool> {
		public delegate void Delegate(Person person, Estate.Equipment equipment, Exercise exercise, bool skipped);
	}

	/// <summary>
	/// TaskAssistantWork plays each emote with loopCount 1 and rotateTowardsCamera false, and uses
	/// onComplete to return idleType to Idle.
	/// </summary>
	public class PlayEmoteAnimationEvent : StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action> {
		public delegate void Delegate(Person person, AnimationSocial animationId, int loopCount, bool rotateTowardsCamera, Action onComplete);
	}

	/// <summary>
	/// TaskAssistantWork passes null for onComplete and does not wait for the turn to finish.
	/// </summary>
	public class CharacterLookAtEvent : StaticEvent<CharacterLookAtEvent.Delegate, Person, CharacterDestination, Action> {
		public delegate void Delegate(Person person, CharacterDestination lookAtDestination, Action onComplete);
	}

	public class CharacterAppearanceChangedEvent : StaticEvent<CharacterAppearanceChangedEvent.Delegate, Person> {
		public delegate void Delegate(Person person);
	}

	public class VisitorQuestClaimedRequest : StaticEvent<VisitorQuestClaimedRequest.Delegate, PersonVisitor> {
		public delegate void Delegate(PersonVisitor visitor);
	}

	public class CharacterRefusedExerciseEvent : StaticEvent<CharacterRefusedExerciseEvent.Delegate, Person, Estate.Equipment, Exercise> {
		public delegate void Delegate(Person person, Estate.Equipment equipment, Exercise exercise);
	}

	/// <summary>
	/// Sent after sportsmanData already holds the new type, so sportsman.sportsmanType equals
	/// newSportsmanType for listeners.
	/// </summary>
	public class SportsmanTypeChangedEvent : StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType> {
		public delegate void Delegate(PersonSportsman sportsman, SportsmanType newSportsmanType);
	}

	public class CharacterReadyToSkipExerciseEvent : StaticEvent<CharacterReadyToSkipExerciseEvent.Delegate, Person, Estate.Equipment, Exercise> {
		public delegate void Delegate(Person person, Estate.Equipment equipment, Exercise exercise);
	}

	/// <summary>
	/// Takes the read-only IPersonInfo interface rather than a Person.
	/// </summary>
	public class CharacterShowReadyToSkipOverhead : StaticEvent<CharacterShowReadyToSkipOverhead.Delegate, IPersonInfo> {
		public delegate void Delegate(IPersonInfo person);
	}

	public class AssistantChangeStateEvent : StaticEvent<AssistantChangeStateEvent.Delegate, PersonAssistantData> {
		public delegate void Delegate(PersonAssistantData assistant);
	}

	public class AssistantClientSentencedEvent : StaticEvent<CharacterLeavingRoomEvent.Delegate, PersonAssistantClient> {
		public delegate void Delegate(PersonAssistantClient person);
	}
}
