/*
 * Runs a person's idle behaviour. It counts seconds spent idle while selected and while
 * unselected, and once the unselected time reaches a threshold it randomly greets, wanders inside
 * its idle zone, or starts a conversation with another idle person. Both counters reset on
 * activation, on deactivation, and whenever the person's state is not Idle. New actions are picked
 * only while idleType is Idle; the walk and the interaction switch it to another idle type, so
 * nothing new is picked until that resets. The task itself always reports Running.
 */
using System;
using Data.Person;
using Data.Room;
using UnityEngine;
using Core.EventSystem;

namespace Logic.Characters.Tasks
{
	public class TaskIdle : Task
	{
		public TaskIdle(Person person, string idleZoneName)
			: base(person)
		{
			this.idleZoneName = idleZoneName;
		}

		protected override bool isInterruptable { get { return true; } }

		protected override void OnActivated()
		{
			timeIdleNoSelect = 0;
			timeIdleSelected = 0;
            person.idleType = Person.IdleType.Idle;
		}

		protected override void OnDeactivated()
		{
			timeIdleNoSelect = 0;
			timeIdleSelected = 0;
		}

		protected override UpdateResult OnUpdate(float dt)
		{
			// Count how long we're idle
			if (person.data.state == PersonState.Idle)
			{
                // The two counters are exclusive: selecting or deselecting the person restarts the
                // other one from zero.
                if (person.personManager.selectedCharacterId == person.id)
				{
					timeIdleNoSelect = 0;
					timeIdleSelected += dt;
				}
				else
				{
					timeIdleNoSelect += dt;
					timeIdleSelected = 0;
				}
			}
			else
			{
				timeIdleNoSelect = 0;
				timeIdleSelected = 0;
			}

			if (person.idleType == Person.IdleType.Idle)
			{
                IdleSettings idleSettings = person.personManager.idleSettings;
				if (timeIdleNoSelect >= idleSettings.timeIdleUnselectedToDoSomething)
				{
					var randChance = UnityEngine.Random.value;
					// Select what to do and process its chance (chance is occurance per second)
					var opt = MathHelpers.RandomSelector.SelectFrom(
												idleSettings.idleGreetingEmoteChancePerSecond * dt,
												idleSettings.idleWalkChancePerSecond * dt,
												idleSettings.idleInteractionChancePerSecond * dt);
					// The per-second chances are scaled by frame time dt into per-frame weights.
					// Any result other than 0, 1 or 2 matches no case and does nothing this frame.
					switch (opt)
					{
					case 0:	// Do nothing but play an animation, then pause ai
						StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, System.Action>.Send(person, AnimationSocial.Greeting, 1, true, null);
						// Pulls the counter back so the next action waits
						// timeIdleUnselectedToDoNextAction. For example, 10 and 4 set it to 6, so
						// it reaches 10 again after 4 more unselected idle seconds.
						timeIdleNoSelect = idleSettings.timeIdleUnselectedToDoSomething - idleSettings.timeIdleUnselectedToDoNextAction;
						break;
					case 1:	// Do nothing else but walk somewhere
                        person.idleType = Person.IdleType.IdleWalking;
						// An empty zone name means the whole room. The walk is slow, low priority
						// (-2) and makes no retries.
						AddTask(new TaskGoto(person, new CharacterDestination(idleZoneName == string.Empty ? CharacterDestination.wholeRoom : idleZoneName), false, -2, 0, 1, false));
						timeIdleNoSelect = idleSettings.timeIdleUnselectedToDoSomething - idleSettings.timeIdleUnselectedToDoNextAction;
						break;
                    case 2:	// Look for someone to interact with and begin an conversation
						var persons = person.personManager.persons;
						// The loop stops at the first match, so one interaction is queued at a time.
						foreach (var occupant in persons.Values)
							if (!ReferenceEquals(occupant, person) && occupant.canSetTask && TaskInteraction.IsInteractionPossible(person, occupant) && occupant.idleType == Person.IdleType.Idle)
							{
								// The emote time's lower bound is held at least at Mathf.Epsilon.
								AddTask(new TaskInteraction(person, occupant, AnimationSocial.Dialog_Random, UnityEngine.Random.Range(Math.Max(Mathf.Epsilon, idleSettings.idleInteractionMinEmoteTime), idleSettings.idleInteractionMaxEmoteTime)));
								timeIdleNoSelect = idleSettings.timeIdleUnselectedToDoSomething - idleSettings.timeIdleUnselectedToDoNextAction;
								// This break leaves only the foreach; the break after it leaves
								// the switch.
								break;
							}
						break;
					}
				}
				else if (timeIdleSelected >= idleSettings.timeIdleSelectedToDoSomething)
				{
				}
			}
			return UpdateResult.Running;
		}

		private float timeIdleNoSelect;
		private float timeIdleSelected;
		private string idleZoneName { get; set; }

		public object IdleSelector { get; private set; }
	}
}
