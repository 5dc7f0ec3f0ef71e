/*
 * Defines a sportsman who can use any equipment and may be retrained to another SportsmanType.
 * TryToUseEquipment records which sport exercise is running. EndExercise then looks that exercise
 * up in DataTables and, if its trainTo type differs, switches the type, updates the appearance and
 * clears the record before raising the end events. Moving into any non-Idle state deselects the
 * character, and moving into Leaving sends it to the despawn zone and kills it.
 */
using Core.EventSystem;
using Data;
using Data.Person;
using Data.Person.Info;
using Data.Room;
using Logic.Characters.Tasks;
using System;
using System.Linq;

namespace Logic.Characters {
	public class PersonSportsman : Person, IPersonInfo, IPersonSportsmanInfo {
		public static readonly string sportsmanSpawnRoomZoneName = "sportsman_spawn";
		public static readonly string sportsmanDespawnRoomZoneName = "sportsman_despawn";
		public static readonly string sportsmanLobbyRoomZoneName = "sportsman_lobby";
		public static readonly string sportsmanIdleZoneName = "sportsman_idle";

		public PersonSportsman(IPersonManager personManager, PersonSportsmanData personSportData) : base(personManager, personSportData) {
		}

		public SportsmanType sportsmanType => sportsmanData.sportsmanType;
		public int currentSportExerciseId => sportsmanData.currentSportExerciseId;

		/// <summary>
		/// Looks ahead to the type the running sport exercise will produce. Example: a sportsman of
		/// type A doing an exercise with trainTo B reports B. With no recorded exercise, an unknown
		/// id, or trainTo equal to A, it reports A.
		/// </summary>
		public SportsmanType currentOrNextSportsmanType {
			get {
				if(currentSportExerciseId != SportExercise.InvalidId) {
					var sportExercise = DataTables.instance.sportExercises.FirstOrDefault(se => se.id == currentSportExerciseId);
					if(sportExercise != null) {
						var nextSportsmanType = sportExercise.trainTo;
						if(nextSportsmanType != sportsmanType) {
							return nextSportsmanType;
						}
					}
				}

				return sportsmanType;
			}
		}
		
		public override string spawnRoomZoneName => sportsmanSpawnRoomZoneName;
		public override string despawnRoomZoneName => sportsmanDespawnRoomZoneName;
		public override string lobbyRoomZoneName => sportsmanLobbyRoomZoneName;
		public override string idleZoneName => sportsmanIdleZoneName;

		public PersonSportsmanData sportsmanData => (PersonSportsmanData)data;

		public override bool CanUseEquipment(Estate.Equipment equipment, int tier) {
			// Спортсмены могут юзать всё всегда
			return true;
		}

		/// <summary>
		/// Does nothing unless the state is Workout. The workout fields are cleared before the
		/// state change. Abort goes to Idle and raises no events and no promotion. skip is only
		/// forwarded to the events.
		/// </summary>
		public override void EndExercise(bool abort = false, bool skip = false) {
			if(data.state == PersonState.Workout) {
				Estate.Equipment equipmentEstate;
				// TryGetValue leaves equipmentEstate null when the id is absent, and that null is
				// still passed to both events.
				personManager.gameCore.equipmentManager.equipment.TryGetValue(data.workoutEquipmentId, out equipmentEstate);
				var exercise = data.workoutExercise;
				data.workoutEquipmentId = Data.Estate.EquipmentData.InvalidId;
				data.workoutExercise = null;
				data.exerciseEndTime = DateTime.MinValue;
				if(abort) {
					personManager.SetCharacterState(this, PersonState.Idle);
				} else {
					personManager.SetCharacterState(this, PersonState.ExerciseComplete);
					var isSportTypeChanged = false;
					if(currentSportExerciseId != SportExercise.InvalidId) {
						var sportExercise = DataTables.instance.sportExercises.FirstOrDefault(se => se.id == currentSportExerciseId);
						if(sportExercise != null) {
							var nextSportsmanType = sportExercise.trainTo;
							if(nextSportsmanType != sportsmanType) {
								sportsmanData.sportsmanType = nextSportsmanType;
								sportsmanData.currentSportExerciseId = SportExercise.InvalidId;
								// Called after the type is assigned, so sportsmanType already
								// returns the new type here.
								personManager.UpdateSportsmanAppearance(ref data.appearance, sportsmanType);
								isSportTypeChanged = true;
							}
						}
					}

					// Finishing is raised first, then the type and appearance events, then Ended,
					// so Ended listeners see the promoted type.
					CharacterFinishingExerciseEvent.Send(this, equipmentEstate, exercise, skip);
					if(isSportTypeChanged) {
						SportsmanTypeChangedEvent.Send(this, sportsmanType);
						CharacterAppearanceChangedEvent.Send(this);
					}
					CharacterEndedExerciseEvent.Send(this, equipmentEstate, exercise, skip);
				}
			}
		}

		public override void OnStateChanged(PersonState oldState, PersonState newState) {
			// Any state other than Idle deselects the character.
			if(newState != PersonState.Idle) {
				personManager.DeselectCharacterIfSelectedRequest(id);
			}

			// Если убегаем
			if(newState == PersonState.Leaving) {
				Leave();
			}
		}

		/// <summary>
		/// The base call gets customDuration when given, otherwise the sport exercise's own
		/// duration. The exercise id is stored and a same-frame save is scheduled only if the base
		/// call succeeds, so EndExercise can later find the exercise to promote.
		/// </summary>
		public bool TryToUseEquipment(Estate.Equipment equipment, Exercise exercise, SportExercise sportExercise, TimeSpan? customDuration = null) {
			if(base.TryToUseEquipment(equipment, exercise, customDuration ?? sportExercise.duration)) {
				sportsmanData.currentSportExerciseId = sportExercise.id;
				personManager.gameCore.ScheduleSave(Logic.Serialization.ScheduledSaveType.SaveOnThisFrame);
				return true;
			}

			return false;
		}

		protected override void Leave() {
			personManager.SetCharacterState(this, PersonState.Leaving);
			CharacterLeavingRoomEvent.Send(this);
			// Queues a walk to the sportsman despawn zone followed by TaskKill.
			AddTask(new TaskGoto(this, new CharacterDestination(despawnRoomZoneName), true, 1, -1, 1f, true));
			AddTask(new TaskKill(this));
		}
	}
}
