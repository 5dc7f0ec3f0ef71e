/*
 * Runs a short conversation between two idle persons in the same room. The constructor marks the
 * initiator as IdleInteraction, and OnStart checks the pair and walks the initiator toward the
 * partner. When the move succeeds within 2 units on both axes, OnMoveComplete claims the partner,
 * turns each to face the other and plays dialog emotes. OnUpdate then counts down the emote time
 * while both still qualify. The partner is kept only by id and fetched again each time, so a
 * vanished partner cancels the task. Cleanup stops and resets whichever of the two is still Idle
 * in IdleInteraction, then forgets the partner.
 */
using System;
using Data.Person;
using Data.Room;
using UnityEngine;
using Core.EventSystem;
using Logic.DbgEvents;

namespace Logic.Characters.Tasks
{
	public class TaskInteraction : Task
	{
		public TaskInteraction(Person person, Person otherPerson, AnimationSocial emote, float emoteTime)
			: base(person)
		{
			otherPersonId = otherPerson.id;
			this.emoteTime = TimeSpan.FromSeconds(emoteTime);
            person.idleType = Person.IdleType.IdleInteraction;
		}

		protected override bool isInterruptable { get { return true; } }

		public static bool IsInteractionPossible(Person person, Person otherPerson)
		{
			// Both persons must be in Idle state and in the same room, and neither may be the
			// selected character.
			return person.data.state == PersonState.Idle
				&& person.personManager.selectedCharacterId != person.id
				&& otherPerson.data.state == PersonState.Idle
				&& person.personManager.selectedCharacterId != otherPerson.id
                && person.data.roomName == otherPerson.data.roomName;
		}

		protected override bool OnStart()
		{
			if (otherPersonId != PersonData.InvalidId)
			{
				Person person = this.person.personManager.GetPerson(otherPersonId);
				if (person != null)
				{
					// This person is in the IdleInteraction state its constructor set and the partner
					// still plain Idle; the partner is only claimed after arrival.
					if (IsInteractionPossible(this.person, person) && this.person.idleType == Person.IdleType.IdleInteraction && person.idleType == Person.IdleType.Idle)
					{
						walking = true;
						StaticEvent<MoveCharacterEvent.Delegate, Person, CharacterDestination, bool, int, System.Action<int, bool>>.Send(this.person, new CharacterDestination(person), false, -1, OnMoveComplete);
						return true;
					}
				}
			}
				
			// On any failed check the initiator gives back its IdleInteraction mark and the
			// partner id is cleared.
			otherPersonId = PersonData.InvalidId;
            person.idleType = Person.IdleType.Idle;
			return false;
		}

		protected override void OnDeactivated()
		{
			// Deactivation always releases both persons, whatever way the task ended.
			Cleanup(otherPersonId == PersonData.InvalidId ? null : person.personManager.GetPerson(otherPersonId));
		}

		protected override UpdateResult OnUpdate(float dt)
		{
			// Nothing is checked while walking; the task stays Running until OnMoveComplete
			// reports.
			if (!walking)
			{
				if (otherPersonId != PersonData.InvalidId)
				{
					var other = person.personManager.GetPerson(otherPersonId);
					if (other != null)
					{
						// Cancels if either person drops out of IdleInteraction, stops qualifying,
						// or has drifted more than 2 units apart.
						if (!IsInteractionPossible(person, other) || person.idleType != Person.IdleType.IdleInteraction || other.idleType != Person.IdleType.IdleInteraction || !IsCloseEnough(other))
						{
							Cleanup(other);
							return UpdateResult.Canceled;
						}
						else
						{
							// For example, 3 s of emote time at dt 0.5 completes on the sixth
							// update.
							emoteTime -= TimeSpan.FromSeconds(dt);
							if (emoteTime <= TimeSpan.Zero)
							{
								Cleanup(other);
								return UpdateResult.Complete;
							}
						}
					}
					else
					{
						Cleanup(null);
						return UpdateResult.Canceled;
					}
				}
				else
				{
					Cleanup(null);
					return UpdateResult.Canceled;
				}
			}
			return UpdateResult.Running;
		}

		protected override bool OnChildCanceled()
		{
			return false;
		}

		private void OnMoveComplete(int personId, bool result)
		{
			walking = false;
			// A failed move or an already cleared partner aborts the interaction.
			if (result && otherPersonId != PersonData.InvalidId)
			{
				var other = person.personManager.GetPerson(otherPersonId);
				if (other != null && IsInteractionPossible(person, other) && other.idleType == Person.IdleType.Idle && IsCloseEnough(other))
				{
                    other.idleType = Person.IdleType.IdleInteraction;
					StaticEvent<CharacterLookAtEvent.Delegate, Person, CharacterDestination, System.Action>.Send(person, new CharacterDestination(other), null);
					StaticEvent<CharacterLookAtEvent.Delegate, Person, CharacterDestination, System.Action>.Send(other, new CharacterDestination(person), null);
					StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, System.Action>.Send(person, AnimationSocial.Dialog_Random, -1, false, null);
					StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, System.Action>.Send(other, AnimationSocial.Dialog_Random, -1, false, null);
				}
				else
					Abort();
			}
			else
				Abort();
		}

		bool IsCloseEnough(Person otherPerson)
		{
			// This is a square box, not a circle: offsets of 2 and 1.5 count as close, while 2.1
			// on either axis does not.
			return Math.Abs(otherPerson.data.position.x - person.data.position.x) <= 2 && Math.Abs(otherPerson.data.position.y - person.data.position.y) <= 2;
		}

		private void Cleanup(Person otherPerson)
		{
			if (otherPerson != null)
			{
				// Only a person still Idle in IdleInteraction is stopped, so one who has moved on
				// to something else is left alone.
				if (otherPerson.data.state == PersonState.Idle && otherPerson.idleType == Person.IdleType.IdleInteraction)
				{
					StaticEvent<StopCharacterEvent.Delegate, Person>.Send(otherPerson);
                    otherPerson.idleType = Person.IdleType.Idle;
				}
			}
			if (person.data.state == PersonState.Idle && person.idleType == Person.IdleType.IdleInteraction)
			{
				StaticEvent<StopCharacterEvent.Delegate, Person>.Send(person);
                person.idleType = Person.IdleType.Idle;
			}
			// Clearing the id makes later updates and OnDeactivated treat the partner as gone.
			otherPersonId = PersonData.InvalidId;
		}

		private int otherPersonId;
		private TimeSpan emoteTime;
		private bool walking = false;
	}
}
