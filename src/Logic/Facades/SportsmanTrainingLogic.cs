/*
 * Lets the presentation layer start a sportsman's exercise on a piece of equipment in the active
 * room, and tells it when a sportsman's exercise ends. Train picks a sportsman, maps the sport
 * exercise to its estate type and tiered Exercise, finds the equipment, spends one resource unless
 * told not to, and then asks the sportsman to use the equipment. Any failed step logs an error and
 * returns false. Awake subscribes to the static character-ended-exercise event and OnDestroy
 * unsubscribes, so the handler stays attached only while the component exists. That handler passes
 * finishes by sportsmen on through OnExerciseFinish.
 */
namespace Logic.Facades
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using global::Core;
	using UnityEngine;
	using Bridge;
	using Presentation.Facades;
	using Logic.Estate;
	using Data;
	using Data.Estate;
	using Data.Person;
	using Logic.Characters;
	using Logic.Player;
	using Logic.Rooms;
	using global::Core.EventSystem;
	using Data.Estate.Static;

	[AddComponentMenu("Kingdom/Logic/Facades/Sportsman Training")]
	[BindBridgeInterface(typeof(SportsmanTrainingPresenter))]
	public class SportsmanTrainingLogic : BaseLogicFacade
	{
		public LogicSportsmen sportsmanManager
		{
			get
			{
				return gameCore.personManager.sportsmen;
			}
		}

		public LogicStorage storage
		{
			get
			{
				return playerProfile.storage;
			}
		}

		public LogicSportAgency sportAgencyLogic
		{
			get
			{
				return gameCore.sportAgency;
			}
		}

		/// <summary>
		/// Raised with no arguments each time a PersonSportsman ends an exercise, whether or not it
		/// was skipped.
		/// </summary>
		public event Action OnExerciseFinish;

		void Awake()
		{
			StaticEvent<CharacterEndedExerciseEvent.Delegate, Person, Equipment, Exercise, bool>.Event += OnCharacterEndedExerciseEvent;
		}

		void OnDestroy()
		{
			StaticEvent<CharacterEndedExerciseEvent.Delegate, Person, Equipment, Exercise, bool>.Event -= OnCharacterEndedExerciseEvent;
		}

		/// <summary>
		/// Builds a new list of the sport exercises whose equipmentId matches, so callers may
		/// change it without touching the data table.
		/// </summary>
		public List<SportExercise> GetExercisesForEquip(int estateEquipId)
		{
			return new List<SportExercise>(DataTables.instance.sportExercises.Where(e => e.equipmentId == estateEquipId));
		}

		/// <summary>
		/// Both checks must pass: at least one unit of the needed resource, and at least one
		/// sportsman of the trained type who is Idle or ExerciseComplete. No room is given to the
		/// count.
		/// </summary>
		public bool HasResourcesForExercise(SportExercise exercise)
		{
			int consumableCount = storage.GetResourcesCount(exercise.needResource);
			int sportsmanCount = sportsmanManager.GetSportsmanCount(exercise.trainFrom,
				states: new PersonState[] { PersonState.Idle, PersonState.ExerciseComplete });

			return sportsmanCount > 0 && consumableCount > 0;
		}

		public bool Train(SportExercise sportExercise, Data.Estate.Static.StaticEquipmentID staticEquipmentId, int? preferredCharacterId, bool noResourceSpending = false)
		{
			PersonSportsman sportsman = null;
			// A preferred sportsman is kept only if they are Idle and of the exercise's type.
			// Unlike the fallback search below, ExerciseComplete does not qualify here.
			if (preferredCharacterId != null)
			{
				sportsman = sportsmanManager.GetMember(preferredCharacterId.Value);
				if (sportsman != null)
				{
					if(sportsman.data.state != PersonState.Idle || sportsman.sportsmanType != sportExercise.trainFrom)
						sportsman = null;
				}
			}

			if (sportsman == null)
			{
				sportsman = sportsmanManager.GetSportsman(sportsmanType: sportExercise.trainFrom,
					roomName: gameCore.roomManager.activeRoomName,
					states: new PersonState[] { PersonState.Idle, PersonState.ExerciseComplete }
					);
			}

			if(sportsman != null)
			{
				EstateType equipmentType;
				if (!DataTables.instance.estateTypes.TryGetValue(sportExercise.equipmentId, out equipmentType))
				{
					Debug.LogErrorFormat("No suitable Estate Type found! Sport Exercise id: {0}, Estate Type ID: {1}.", sportExercise.id, sportExercise.equipmentId);
					return false;
				}

				// The tier indexes the estate type's exercises, so with three exercises only tiers
				// 0 to 2 pass.
				if (sportExercise.exerciseTier < 0 || sportExercise.exerciseTier >= equipmentType.exercises.Count())
				{
					Debug.LogErrorFormat("Wrong exercise tier! Sport Exercise id: {0}, Exercise Tier: {1}.", sportExercise.id, sportExercise.exerciseTier);
					return false;
				}

				Exercise exercise = equipmentType.exercises[sportExercise.exerciseTier];

				Equipment equipment = gameCore.equipmentManager.FindEquipment(sportExercise.equipmentId, equipmentType.itemType, gameCore.roomManager.activeRoomName, staticEquipmentId, new EquipmentState[1]);
				if(equipment == null)
				{
					Debug.LogErrorFormat("Cannot find suitable equipment! Estate Type ID: {0}, Room: {1}.", sportExercise.equipmentId, gameCore.roomManager.activeRoomName);
					return false;
				}

				// With noResourceSpending set, both the resource check and the spending are
				// skipped.
				if (!noResourceSpending)
				{
					if (!HasResourcesForExercise(sportExercise))
					{
						Debug.LogErrorFormat("Haven't resources but try to train exercise {0}.", sportExercise.id);
						return false;
					}

					// Spends one unit of the resource. The analytics event is sent only when the
					// spend reports success, and training goes on either way.
					if(storage.SpendResource(sportExercise.needResource, new global::Core.Analytics.Analytics.MoneyInfo(sportsman.data.roomName, "Training"), 1, false, false))
						PersistentCore.instance.analytics.SpendMoneyEvent("SportResource", 1f, sportsman.data.roomName, "Training");
				}

				// The sportsman makes the final decision; a refusal still leaves the resource
				// spent.
				if (sportsman.TryToUseEquipment(equipment, exercise, sportExercise))
				{
					return true;
				}
				else
				{
					Debug.LogError("Sportsman refused to use equipment!");
					return false;
				}
			}
			else
			{
				Debug.LogErrorFormat("No suitable sportman found! SportType: {0}, Room: {1}, State(s): {2}.", sportExercise.trainFrom, gameCore.roomManager.activeRoomName, new PersonState[] { PersonState.Idle, PersonState.ExerciseComplete });
			}

			return false;
		}

		private void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, bool skipped)
		{
			var sportsmanCharacter = person as PersonSportsman;
			if (sportsmanCharacter != null)
			{
				if (OnExerciseFinish != null) OnExerciseFinish();
			}
		}

		/// <summary>
		/// Hands the equipment id to the equipment manager as a selection request.
		/// </summary>
		public void SelectEquip(int equipId)
		{
			gameCore.equipmentManager.SelectEquipmentRequest(equipId);
		}

	}
}
