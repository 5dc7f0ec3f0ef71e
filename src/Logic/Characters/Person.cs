/*
 * Models characters in the room. A Person wraps its saved PersonData, drives one root Task that
 * may hold queued or nested tasks, and moves through states via personManager.SetCharacterState,
 * announcing changes through StaticEvent messages. A new character gets OnPostCreate, which sets
 * the idle task, sends the spawn event and starts the entering chain. A restored one is rebuilt
 * from its saved state in OnPostLoad and advanced by the time spent offline. An exercise runs
 * StartPendingExercise, then StartExercise, then EndExercise, or it leaves the pending step
 * through CancelPendingExercise.
 */
using System;
using System.Linq;
using Core;
using Core.Analytics;
using Core.EventSystem;
using Data;
using Data.Estate;
using Data.Person;
using Data.Person.Info;
using Data.Quests;
using Data.Room;
using Logic.Characters.Tasks;
using Logic.Core;
using Logic.Estate;
using UnityEngine;

namespace Logic.Characters
{
	public abstract class Person : IPersonInfo
	{
		public enum IdleType
		{
			Idle,
			IdleWalking,
			IdleInteraction
		}

		public Data.Person.PersonData data { get; private set; }
		public IPersonManager personManager { get; private set; }

		public int id { get { return data.id; }}
		public string name { get { return data.name; }}
		public PersonState state { get { return data.state; }}
		public int level { get { return data.level; }}
		public RoomCoordinates position { get { return data.position; }}
		public float heading { get { return data.heading; }}
		public PersonAppearance appearance { get { return data.appearance; }}
		public string roomName { get { return data.roomName; }}
		public int workoutEquipmentId { get { return data.workoutEquipmentId; }}
		public Exercise workoutExercise { get { return data.workoutExercise; }}
		public DateTime exerciseEndTime { get { return data.exerciseEndTime; }}
		public bool isSelectable { get { return data.isSelectable; } }
		public bool isTraining { get { return data.isTraining; } }

		public IdleType idleType { get; set; }

		public Person (IPersonManager personManager, PersonData personData)
		{
			this.personManager = personManager;
			this.data = personData;
		}
		/// <summary>
		/// True only in Idle or ExerciseComplete, and only when no task is held or the held task
		/// reports itself interruptable. TryToUseEquipment checks it before starting an exercise.
		/// </summary>
		public bool canSetTask { get { return (data.state == PersonState.Idle || data.state == PersonState.ExerciseComplete) && (task == null || task.interruptable); } }
		/// <summary>
		/// Root of this person's task tree. It is null until the first SetTask or AddTask, and null
		/// again after Destroy.
		/// </summary>
		Task task;
		/// <summary>
		/// When a root task exists, the request is handed to it and its answer is returned.
		/// Otherwise newTask is started and kept only if Start reports success, so a failed start
		/// leaves the person without a task and returns false.
		/// </summary>
		public bool SetTask(Task newTask)
		{
			if (task != null)
			{
				return task.SetTask(newTask);
			}
			else
			{
				if (newTask.Start())
					task = newTask;
				return task != null;
			}
		}


		/// <summary>
		/// When the slot is empty, newTask is stored and started without checking Start's result,
		/// unlike SetTask. When a task is held, newTask goes to that task's AddTask; Enter and
		/// Leave queue their steps this way.
		/// </summary>
		public void AddTask(Task newTask)
		{
			if (task != null)
			{
				task.AddTask(newTask);
			}
			else
			{
				task = newTask;

				newTask.Start();
			}
		}

		/// <summary>
		/// Advances the root task by dt seconds. OnPostLoad passes the whole offline interval here
		/// in one step.
		/// </summary>
		public void UpdateTask(float dt)
		{
			if (task != null)
			{
				task.Update(dt);
			}
		}

		/// <summary> Reset current task and start it from beginning. Does nothing if task not set </summary>
		public void ResetTasks()
		{
			if (task != null)
			{
				// Abort comes before Start so the task restarts from its beginning instead of
				// starting on top of its running state.
				task.Abort();

				task.Start();
			}
		}

		/// <summary>
		/// Returns null when no task is held; otherwise the root task does the search.
		/// </summary>
		public T FindTask<T>(bool recursive = true) where T: Task
		{
			return task == null ? null : task.FindTask<T>(recursive);
		}

		public abstract string spawnRoomZoneName { get; }
		public abstract string despawnRoomZoneName { get; }
		public abstract string lobbyRoomZoneName { get; }
		public abstract string idleZoneName { get; }


		public abstract void OnStateChanged(PersonState oldState, PersonState newState);

		/// <summary>
		/// Aborts and drops the task before sending the death event, then clears personManager.
		/// After this, members that use personManager, such as the state and exercise methods, can
		/// no longer be called.
		/// </summary>
		public virtual void Destroy()
		{
			if (task != null)
			{
				task.Abort();
				task = null;
			}

			StaticEvent<CharacterDeathEvent.Delegate, int>.Send(id);
			personManager = null;
		}

		/// <summary>
		/// The idle task must be set first. Enter then calls AddTask, which queues the entering
		/// chain onto the held task instead of replacing it. Passing false skips walking in and
		/// makes the person Idle at once.
		/// </summary>
		public virtual void OnPostCreate(bool needEnterTask = true)
		{
			// Set Idle task to this person
			SetTask(new TaskIdle(this, idleZoneName));
			// Send BirthEvent to world view, to spawn it into the room
			StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Data.Room.CharacterDestination>.Send(this, false, new Data.Room.CharacterDestination(spawnRoomZoneName));
			// Start Entering chain of tasks
			Enter(needEnterTask);
			Sound.instance.NewVisitor();
		}

		/// <summary>
		/// This base rule refuses all equipment, so a subclass that does not override it always
		/// gets the refusal event from TryToUseEquipment.
		/// </summary>
		public virtual bool CanUseEquipment(Equipment equipment, int tier)
		{
			return false;
		}

		/// <summary>
		/// Returns false with no event when canSetTask is false, and false with a refusal event
		/// when CanUseEquipment rejects the exercise tier. On success the exercise task is set and
		/// a selected character is deselected.
		/// </summary>
		public virtual bool TryToUseEquipment(Equipment equipment, Exercise exercise, TimeSpan? customDuration = null)
		{
			if (canSetTask)
			{
				if (CanUseEquipment(equipment, exercise.tier))
				{
					// Reset state from Exercise complete to Idle first
					if (data.state == PersonState.ExerciseComplete)
					{
						personManager.SetCharacterState(this, PersonState.Idle);
					}

					var task = new TaskExercise(this, equipment, exercise, customDuration);
					// The handler sends the ready-to-skip event when the task reports 30 seconds
					// left.
					task.on30SecToFinish += delegate { StaticEvent<CharacterReadyToSkipExerciseEvent.Delegate, Person, Equipment, Exercise>.Send(this, equipment, exercise); };
					SetTask(task);

					personManager.DeselectCharacterIfSelectedRequest(id);

					return true;
				}
				else
				{
					StaticEvent<CharacterRefusedExerciseEvent.Delegate, Person, Equipment, Exercise>.Send(this, equipment, exercise);
				}
			}

			return false;
		}

		/// <summary>
		/// Acts only from Idle and ignores the call otherwise. The end time is now plus duration,
		/// e.g. a 120 s duration gives UtcNow + 120 s.
		/// </summary>
		public virtual void StartPendingExercise(Equipment equipment, Exercise exercise, TimeSpan duration)
		{
			if (data.state == PersonState.Idle)
			{
				data.workoutEquipmentId = equipment.id;
				data.workoutExercise = exercise;
				data.exerciseEndTime = DateTime.UtcNow + duration;
				personManager.SetCharacterState(this, PersonState.WorkoutPending);
				StaticEvent<CharacterStartPendingExerciseEvent.Delegate, Person, Equipment, Exercise>.Send(this, equipment, exercise);
			}
		}

		/// <summary>
		/// Accepts WorkoutPending or Workout, so it also resumes an exercise after loading. A null
		/// duration keeps the stored end time, and the state changes to Workout only from
		/// WorkoutPending.
		/// </summary>
		public virtual void StartExercise(Equipment equipment, bool restored, TimeSpan? duration)
		{
			if ( (data.state == PersonState.WorkoutPending || data.state == PersonState.Workout) )
			{
				if (duration != null)
					data.exerciseEndTime = DateTime.UtcNow + duration.Value;
				if (data.state == PersonState.WorkoutPending)
					personManager.SetCharacterState(this, PersonState.Workout);

				StaticEvent<CharacterStartExerciseEvent.Delegate, Person, bool, Equipment, Exercise, float>.Send(this, restored, equipment, data.workoutExercise, 1f);
			}
		}

		/// <summary>
		/// Acts only from Workout. The equipment is looked up before its id is cleared so the
		/// events can carry it; it is null if the id is no longer known. With abort the person
		/// returns to Idle without events. Otherwise the person goes to ExerciseComplete, and the
		/// finishing event is sent before the ended event.
		/// </summary>
		public virtual void EndExercise(bool abort = false, bool skip = false)
		{
			if (data.state == PersonState.Workout)
			{
				Equipment equipment;
				personManager.gameCore.equipmentManager.equipment.TryGetValue(data.workoutEquipmentId, out equipment);

				var exercise = data.workoutExercise;

				data.workoutEquipmentId = EquipmentData.InvalidId;
				data.workoutExercise = null;
				data.exerciseEndTime = DateTime.MinValue;

				if (abort)
				{
					personManager.SetCharacterState(this, PersonState.Idle);
				}
				else
				{
					personManager.SetCharacterState(this, PersonState.ExerciseComplete);

					StaticEvent<CharacterFinishingExerciseEvent.Delegate, Person, Equipment, Exercise, bool>.Send(this, equipment, exercise, skip);
					StaticEvent<CharacterEndedExerciseEvent.Delegate, Person, Equipment, Exercise, bool>.Send(this, equipment, exercise, skip);
				}
			}
		}

		/// <summary>
		/// Acts only from WorkoutPending. It clears the exercise fields and returns to Idle, and
		/// unless abort is set it sends the cancel event with the looked-up equipment, which may be
		/// null.
		/// </summary>
		public virtual void CancelPendingExercise(bool abort = false)
		{
			if (data.state == PersonState.WorkoutPending)
			{
				Equipment equipment;
				personManager.gameCore.equipmentManager.equipment.TryGetValue(data.workoutEquipmentId, out equipment);

				data.workoutEquipmentId = EquipmentData.InvalidId;
				data.workoutExercise = null;
				data.exerciseEndTime = DateTime.MinValue;
				personManager.SetCharacterState(this, PersonState.Idle);

				if (abort == false)
				{
					StaticEvent<CharacterCancelPendingExerciseEvent.Delegate, Person, Equipment>.Send(this, equipment);
				}
			}
		}

		/// <summary>
		/// Acts only in Workout with a set end time still in the future. The remaining time is
		/// rounded to whole seconds (89.6 s left gives 90) and priced by DynamicPrice. A cost of 0
		/// or less skips payment; otherwise the skip goes ahead only if the bucks are spent.
		/// </summary>
		public virtual void SkipExercise()
		{
			if ( data.state == PersonState.Workout
				&& data.exerciseEndTime != DateTime.MinValue
				&& data.exerciseEndTime - DateTime.UtcNow > TimeSpan.Zero )
			{
				int remainTime = Mathf.RoundToInt((float)(data.exerciseEndTime - DateTime.UtcNow).TotalSeconds);
				int cost = DynamicPrice.GetSkipCost(remainTime);
				if (cost <= 0 || personManager.gameCore.playerProfile.SpendMoney(new Cost(Cost.CostType.BucksOnly, cost, 1) , new Analytics.MoneyInfo("Skip", "Exercise"), false))
				{
					personManager.DeselectCharacterIfSelectedRequest(id);
					// Restarts the current task chain from its beginning.
					ResetTasks();
				}
			}
		}

		public virtual QuestStage? GetQuestStage()
		{
			return null;
		}


		/// <summary>
		/// Gives a restored person its idle task. The SetTask and AddTask calls in OnPostLoad then
		/// build on whatever task is held.
		/// </summary>
		public virtual void OnLoaded()
		{
			// Create & set initial IdleTask and idle movement
			SetTask(new TaskIdle(this, idleZoneName));
		}

		/// <summary>
		/// Spawns the view at the saved position and heading, then rebuilds tasks from the saved
		/// state. Entering and Leaving rerun their chains. A pending or running exercise resumes
		/// only when its saved fields and equipment still check out; otherwise it is cancelled or
		/// ended without events. Idle and ExerciseComplete need nothing.
		/// </summary>
		public virtual void OnPostLoad(TimeSpan timePassedSinceSave)
		{
			// Send BirthEvent to world view, to spawn it into the room
			StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Data.Room.CharacterDestination>.Send(this, true, new Data.Room.CharacterDestination(data.position, data.heading));

			switch (data.state)
			{
				case PersonState.Entering:
					Enter();
					break;

				case PersonState.Idle:
					break;

				case PersonState.WorkoutPending:
					// A MinValue end time means the pending exercise data was already cleared, so
					// both the equipment and the person drop it without events.
					if (data.exerciseEndTime == DateTime.MinValue)
					{
						// Probably exercise was already complete or even cancelled, so cancel it on load too
						if (data.workoutEquipmentId != EquipmentData.InvalidId)
						{
							Equipment equipment;
							personManager.gameCore.equipmentManager.equipment.TryGetValue(data.workoutEquipmentId, out equipment);

							if (equipment != null)
								equipment.CancelPendingExercise(data.workoutExercise, true);
						}
						CancelPendingExercise(true);
					}
					else
					{
						Equipment equipment;
						if (data.workoutExercise != null && data.workoutEquipmentId != EquipmentData.InvalidId 
							&& personManager.gameCore.equipmentManager.equipment.TryGetValue(data.workoutEquipmentId, out equipment))
						{
							// Resumes only if the equipment is still WorkPending. The exercise
							// then goes straight to Workout with the stored end time, passing
							// restored as false.
							if (equipment.data.state == Data.Estate.EquipmentState.WorkPending)
							{
								SetTask(new TaskExercise(this, equipment));
								equipment.StartExercise(this, true, data.workoutExercise);
								this.StartExercise(equipment, false, default(TimeSpan?));
							}
							else
							{
								if (data.workoutEquipmentId != EquipmentData.InvalidId)
								{
									Equipment _equipment;
									personManager.gameCore.equipmentManager.equipment.TryGetValue(data.workoutEquipmentId, out _equipment);

									if (_equipment != null)
										_equipment.CancelPendingExercise(data.workoutExercise, true);
								}
								CancelPendingExercise(true);
							}
						}
						else
						{
							if (data.workoutEquipmentId != EquipmentData.InvalidId)
							{
								Equipment _equipment;
								personManager.gameCore.equipmentManager.equipment.TryGetValue(data.workoutEquipmentId, out _equipment);

								if (_equipment != null)
									_equipment.CancelPendingExercise(data.workoutExercise, true);
							}
							CancelPendingExercise(true);
						}
					}
					break;

				case PersonState.Workout:
				{
					Equipment equipment;
					// Every saved field must be valid and the equipment found. The exercise then
					// resumes with restored as true and keeps its stored end time.
					if (data.exerciseEndTime != DateTime.MinValue && data.workoutExercise != null && data.workoutEquipmentId != EquipmentData.InvalidId 
						&& personManager.gameCore.equipmentManager.equipment.TryGetValue(data.workoutEquipmentId, out equipment))
					{
						SetTask(new TaskExercise(this, equipment));
						equipment.StartExercise(this, true, data.workoutExercise);
						this.StartExercise(equipment, true, default(TimeSpan?));
					}
					else
					{
						if (data.workoutEquipmentId != EquipmentData.InvalidId)
						{
							Equipment _equipment;
							personManager.gameCore.equipmentManager.equipment.TryGetValue(data.workoutEquipmentId, out _equipment);

							if (_equipment != null)
								_equipment.EndExercise(data.workoutExercise, true);
						}
						// Ends as aborted, so the person returns to Idle without completion
						// events.
						EndExercise(true, false);
					}
					break;
				}

				case PersonState.Leaving:
					Leave();
					break;

				case PersonState.ExerciseComplete:
					break;
			}

			// Advances the rebuilt tasks by the offline time in one update, e.g. a save one hour
			// old gives dt = 3600.
			UpdateTask((float)timePassedSinceSave.TotalSeconds);
		}

		/// <summary>
		/// With needEnterTask the person stays Entering until the chain reaches the entering task.
		/// The same action runs on activation and on abort, so the entered event is sent either
		/// way.
		/// </summary>
		protected virtual void Enter(bool needEnterTask = true)
		{
			if(needEnterTask)
			{
				personManager.SetCharacterState(this, PersonState.Entering);

				// Create Entering task and queue it into task queue
				Action<Task> action =
					delegate(Task task)
					{
						// Entering ends here, unless the person was sent away meanwhile.
						if (task.person.state == PersonState.Entering)
							personManager.SetCharacterState(task.person, PersonState.Idle);
						StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Send(task.person);
					};

				var entering = new TaskDelegate(this, new TaskDelegate.Actions
				{
					onActivated = action,
					onAborted = action,
					isInterruptable = (task) => true,
				});
				// Walks to the lobby zone. The third argument is true with a 75% chance, since
				// Random.value lies in 0..1.
				entering.AddTask(new TaskGoto(this, new Data.Room.CharacterDestination(lobbyRoomZoneName), UnityEngine.Random.value < 0.75f, 2, -1, 1f, false));
				AddTask(entering);
			}
			else
			{
				personManager.SetCharacterState(this, PersonState.Idle);
				// Reads the person through the held task, so a task must already be set when this
				// branch runs, as OnPostCreate ensures.
				StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Send(this.task.person);
			}
		}

		/// <summary>
		/// The goto to the despawn zone is queued before TaskKill, so the person walks out before
		/// being removed.
		/// </summary>
		protected virtual void Leave()
		{
			personManager.SetCharacterState(this, PersonState.Leaving);
			StaticEvent<CharacterLeavingRoomEvent.Delegate, Person>.Send(this);

			AddTask(new TaskGoto(this, new Data.Room.CharacterDestination(despawnRoomZoneName), false, 1, -1, 1f, true));
			AddTask(new TaskKill(this));
		}
	}

	/// <summary>
	/// An assistant uses the visitor zones, checks equipment against its level-up quest, and can
	/// shorten its own exercises through a skill.
	/// </summary>
	public class PersonAssistant : Person, IPersonAssistantInfo
	{
		public event Action<PersonAssistant> onPostLoad;

		static readonly string visitorSpawnRoomZoneName 	= "visitor_spawn";
		static readonly string visitorDespawnRoomZoneName	= "visitor_despawn";
		static readonly string visitorLobbyRoomZoneName 	= "visitor_lobby";
		static readonly string visitorIdleZoneName 			= Data.Room.CharacterDestination.wholeRoom;

		/// <summary>
		/// Casts the shared data with as, so it is null when the PersonData is not a
		/// PersonAssistantData.
		/// </summary>
		PersonAssistantData data { get { return base.data as PersonAssistantData; } }

		public override string spawnRoomZoneName { get { return visitorSpawnRoomZoneName; } }
		public override string despawnRoomZoneName { get { return visitorDespawnRoomZoneName; } }
		public override string lobbyRoomZoneName { get { return visitorLobbyRoomZoneName; } }
		public override string idleZoneName { get { return visitorIdleZoneName; } }

		public PersonAssistant(IPersonManager personManager, PersonData personData)
			: base(personManager, personData)
		{
		}

		public override bool CanUseEquipment(Equipment equipment, int tier)
		{
			// Without a level-up quest, no equipment is usable.
			if (data.levelUpQuest == null)
				return false;
            return data.levelUpQuest.CanUseEquipment(equipment.data.estateType, tier);
        }

		public override bool TryToUseEquipment(Equipment equipment, Exercise exercise, TimeSpan? customDuration = null)
		{
            // Only the first SelfTrainTimeReduce skill counts.
            AssistentSkillInfo selfTrainTimeReduce = data.skills.FirstOrDefault(s => s.effectType == AssistentSkillType.SelfTrainTimeReduce);
            if (selfTrainTimeReduce != null)
            {
                // effectAmount is a percentage taken off the exercise's own duration: 600 s with
                // 25 gives 600 − 150 = 450 s. This value is passed in place of customDuration.
                TimeSpan reducedDuration = TimeSpan.FromSeconds(exercise.duration.TotalSeconds - exercise.duration.TotalSeconds * selfTrainTimeReduce.effectAmount / 100.0);
                return base.TryToUseEquipment(equipment, exercise, reducedDuration);
            }
            else
            {
                return base.TryToUseEquipment(equipment, exercise, customDuration);
            }
        }

		public override void OnStateChanged(PersonState oldState, PersonState newState)
		{
			Debug.LogFormat("Assistant {2} change state from {0} to {1}", oldState, newState, this.name);
			// Any state other than Idle deselects the assistant.
			if (newState != PersonState.Idle)
			{
				personManager.DeselectCharacterIfSelectedRequest(id);
			}
		}

		public override void OnPostLoad(TimeSpan timePassedSinceSave)
		{
			// Listeners are raised after the base restore, so they see the rebuilt state and
			// tasks.
			base.OnPostLoad(timePassedSinceSave);
			if (onPostLoad != null)
			{
				onPostLoad(this);
			}
		}

		public void StartWork()
		{
			// The assistant state is set first. The work task then goes through SetTask, so it may
			// be handed to a task already held.
			SetAssistantState(AssistantState.Work);
			SetTask(new TaskAssistantWork(this));
		}
		public void EndWork()
		{
			SetAssistantState(AssistantState.Idle);
			// Aborts the work task if one is found anywhere in the tree, then moves the person to
			// ExerciseComplete.
			var task = this.FindTask<TaskAssistantWork>();
			if (task != null)
				task.Abort();
			personManager.SetCharacterState(this, PersonState.ExerciseComplete);
		}

		public void SetAssistantState(AssistantState state)
		{
			data.SetAssistantState(state);
		}

		public AssistantState GetAssistantState()
		{
			return data.assistantState;
		}
    }

	/// <summary>
	/// A client of an assistant has its own spawn zone and shares the visitor despawn and lobby
	/// zones.
	/// </summary>
	public class PersonAssistantClient : Person
	{
		public event Action<PersonAssistantClient> onPostLoad;

		static readonly string assistantClientSpawnRoomZoneName	= "assistantClients_spawn";
		static readonly string visitorDespawnRoomZoneName 		= "visitor_despawn";
		static readonly string visitorLobbyRoomZoneName			= "visitor_lobby";
		static readonly string visitorIdleZoneName				= Data.Room.CharacterDestination.wholeRoom;

		public override string spawnRoomZoneName { get { return assistantClientSpawnRoomZoneName; } }
		public override string despawnRoomZoneName { get { return visitorDespawnRoomZoneName; } }
		public override string lobbyRoomZoneName { get { return visitorLobbyRoomZoneName; } }
		public override string idleZoneName { get { return visitorIdleZoneName; } }

		public PersonAssistantClient(IPersonManager personManager, PersonData personData) : base(personManager, personData)
		{
		}
		public override void OnStateChanged(PersonState oldState, PersonState newState)
		{
			Debug.LogFormat("Assistant client {2} change state from {0} to {1}", oldState, newState, this.name);
			// Sentenced sends the leaving event typed for PersonAssistantClient. This is separate
			// from the Person-typed event that Leave sends.
			if (newState == PersonState.Sentenced)
			{
				StaticEvent<CharacterLeavingRoomEvent.Delegate, PersonAssistantClient>.Send(this);
			}
		}
		public void Quit()
		{
			// Queues the walk to the despawn zone followed by removal.
			Leave();
		}
		protected override void Leave()
		{
			personManager.SetCharacterState(this, PersonState.Leaving);
			StaticEvent<CharacterLeavingRoomEvent.Delegate, Person>.Send(this);

			AddTask(new TaskGoto(this, new Data.Room.CharacterDestination(despawnRoomZoneName), false, 1, -1, 1f, true));
			AddTask(new TaskKill(this));
		}

		public override void OnPostLoad(TimeSpan timePassedSinceSave)
		{
			base.OnPostLoad(timePassedSinceSave);
			if (onPostLoad != null)
				onPostLoad(this);
		}
	}
}
