/*
 * Creates, tracks and drives the scene actors for characters owned by a logic-side character
 * manager, and raises presentation events about them. The bridge passes the logic object in
 * through the subscribe and unsubscribe pair. Each request from it (create, destroy, move, stop,
 * exercise, emote, look-at) finds the actor in the id-keyed dictionary and acts on it, logging an
 * error when a target cannot be resolved. Awake builds runtime setup data for each character type,
 * index-aligned with the setup data set, and DoCreateCharacter later pairs that data with the
 * prefab chosen for a person. Room activation and deactivation events refresh the display mode of
 * actors in that room, and subclasses supply overhead UI, selection, clicks and the other empty
 * virtual hooks.
 */
namespace Presentation.Facades
{
	using Bridge;
	using Data.Person;
	using Data.Person.Info;
	using Data.Quests;
	using Data.Room;
	using Facades.Interfaces.CharacterManager;
	using Providers;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using CustomAssets.Lists;
	using Logic.Facades.Interfaces.CharacterManager;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.EventSystems;
	using View.Actors;
	using View.Actors.Setup;
	using View.Actors.Settings;
	using View.CameraHelpers;
	using View.NavigationHelpers;
	using View.Rooms;
	using View.UI.OverheadUI;
	using View.UI.OverheadUI.Components;
	using Base;

	/// <summary>
	/// Bound to ILogicCharacterManager through the bridge, which calls the subscribe, unsubscribe
	/// and event methods marked with bridge attributes below.
	/// </summary>
	[BindBridgeInterface(typeof (ILogicCharacterManager))]
	public abstract class PresentationCharacterManagerBase :
		BasePresentationFacade<ILogicCharacterManager>, IPresentationCharacterManager,
		Providers.ICharacterInteractionProvider, IActorSharedDataProvider, ICharacterActorSharedDataProvider
	{
		/// <summary>
		/// Relays position updates from every created actor, since DoCreateCharacter hooks each
		/// actor's onCharacterActorPositionUpdated to OnCharacterActorPositionUpdated.
		/// </summary>
		public event CharacterPositionUpdated onCharacterPositionUpdated;

		[BindBridgeSubscribe]
		protected void Subscribe(ILogicCharacterManager logicCharacterManager)
		{
			// Methods that read logic, such as EndExerciseRequest, ShowHintOverheadUIIcon,
			// DoCreateCharacter and the selectedCharacterId property, depend on this field having
			// been set here.
			logic = logicCharacterManager;
		}

		[BindBridgeUnsubscribe]
		protected void Unsubscribe(ILogicCharacterManager logicCharacterManager)
		{
			logic = null;
		}

		public event OnCharacterSelected onCharacterSelected;
		public event OnCharacterDeselected onCharacterDeselected;
		public event OnCharacterCreated onCharacterCreated;
		public event OnCharacterRemoved onCharacterRemoved;

		public event OnStartExercise onStartExercise;
		public event OnEndExercise onEndExercise;

		/// <summary>
		/// These characters are stripped from both ends of a person's name before it is used as the
		/// GameObject name.
		/// </summary>
		protected static readonly char[] nameTrimChars = {'"', '\'', '{', '}', '(', ')'};
		/// <summary>
		/// The id goes first, then the trimmed name; for example, id 7 with the name "(Rex)" gives
		/// the object name "C:7 Rex".
		/// </summary>
		protected static readonly string nameFormatString = "C:{0} {1}";

		/// <summary>
		/// Explicit interface implementation that reads the selection straight from logic rather
		/// than tracking it locally.
		/// </summary>
		int Providers.ICharacterInteractionProvider.selectedCharacterId
		{
			get { return logic.selectedCharacterId; }
		}

		[Header("Characters setup settings")] public CharactersSetupDataSet charactersSetupDataSet;

		[Header("Actor customization")] public CharacterActorSettings actorSettings = new CharacterActorSettings();

		[Header("Overhead UI")] public SingleActionIcon characterOverheadIconPrefab;
		public AnimatedActionIcon characterOverheadFadingIconPrefab;
		public HintTextIcon hintTextIconPrefab;

		/// <summary>
		/// Holds one entry per element of charactersSetupDataSet.charactersSetupData at the same
		/// index. An entry can be left null if its preparation failed, and the whole array is null
		/// when the set has no entries.
		/// </summary>
		protected RuntimeCharacterSetupData[] runtimeCharacterSetupData = null;
		protected CameraController cameraController;

		/// <summary>
		/// The only registry of live actors. Entries are added in DoCreateCharacter after Init and
		/// removed in DestroyCharacterRequest, and every request looks actors up here by id.
		/// </summary>
		protected Dictionary<int, ICharacterActor> actors = new Dictionary<int, ICharacterActor>();

		protected virtual void Awake()
		{
			// Runtime setup data has to exist before any character is created, because
			// FindRuntimeCharacterSetupData indexes into this array.
			runtimeCharacterSetupData = PrepareRuntimeCharactersSetupData(charactersSetupDataSet.charactersSetupData);

			cameraController = Camera.main.GetComponent<CameraController>();

			// The room events are hooked only when a provider is present, and OnDestroy removes
			// exactly the same two handlers under the same check.
			if (clubInteractionProvider != null)
			{
				clubInteractionProvider.onRoomDeactivatedEvent += OnRoomDeactivatedEvent;
				clubInteractionProvider.onRoomActivatedEvent += OnRoomActivatedEvent;
			}
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDestroy()
		{
			if (clubInteractionProvider != null)
			{
				clubInteractionProvider.onRoomDeactivatedEvent -= OnRoomDeactivatedEvent;
				clubInteractionProvider.onRoomActivatedEvent -= OnRoomActivatedEvent;
			}
		}

		/// <summary>
		/// A request for an id that already has an actor is ignored. The room comes from
		/// personInfo.roomName, and the spawn mode decides where the actor is placed and how it
		/// faces.
		/// </summary>
		public virtual void CreateCharacterRequest(int id, IPersonInfo personInfo, CharacterDestination spawnDestination)
		{
			if (!actors.ContainsKey(id))
			{
				IRoomView room = clubInteractionProvider.GetRoom(personInfo.roomName);

				Vector3 worldPosition;
				Quaternion rotation;

				switch (spawnDestination.mode)
				{
					case CharacterDestination.Mode.Coordinates:
						// Room coordinates are first mapped to the room object's local space and
						// then moved into world space through that object's transform.
						worldPosition =
							room.roomConductor.roomObject.transform.TransformPoint(
								room.roomConductor.coordsMapper.ConvertPositionFromRoomCoordinates(
									spawnDestination.coordinates));
						// The heading is used as an angle in degrees around the world up axis.
						rotation = Quaternion.AngleAxis(spawnDestination.heading, Vector3.up);
						DoCreateCharacter(id, personInfo, room, worldPosition, rotation);
						break;
					case CharacterDestination.Mode.Zone:
						// A null or empty zone name leaves the switch without creating a character
						// and without logging.
						if (spawnDestination.zoneName != null && spawnDestination.zoneName != string.Empty)
						{
							// This overload returns both a random point and a rotation; if the
							// zone is not found, no actor is created.
							if (room.GenerateRandomPointInsideZone(spawnDestination.zoneName, out worldPosition,
								out rotation))
							{
								DoCreateCharacter(id, personInfo, room, worldPosition, rotation);
							}
							else
							{
								Debug.LogErrorFormat("Room Zone named '{0}' not found in room '{1}'.",
									spawnDestination.zoneName, room.roomConductor.roomObject.name);
							}
						}
						break;
					// Any other mode falls back to the room center. The position computed from
					// coordinates is replaced by the out value of GetZoneCenter, so the actor
					// spawns at the center of the whole-room zone, and nothing is created if that
					// zone is missing.
					default:
						Debug.LogWarning(
							"CharacterDestination for spawning must be in modes \"Coordinates\" or \"Zone\", spawning at the center of room.");

						worldPosition =
							room.roomConductor.roomObject.transform.TransformPoint(
								room.roomConductor.coordsMapper.ConvertPositionFromRoomCoordinates(
									spawnDestination.coordinates));

						if (room.GetZoneCenter(CharacterDestination.wholeRoom, out worldPosition))
						{
							rotation = Quaternion.AngleAxis(spawnDestination.heading, Vector3.up);
							DoCreateCharacter(id, personInfo, room, worldPosition, rotation);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Destroys the actor, unhooks the position relay, removes the dictionary entry and then
		/// raises onCharacterRemoved; an unknown id does nothing.
		/// </summary>
		public virtual void DestroyCharacterRequest(int id)
		{
			ICharacterActor actor;
			if (actors.TryGetValue(id, out actor))
			{
				actor.Destroy();
				actor.onCharacterActorPositionUpdated -= OnCharacterActorPositionUpdated;
				actors.Remove(id);

				if (onCharacterRemoved != null) onCharacterRemoved(id);
			}
		}

		/// <summary>
		/// Resolves the destination to a world point for each mode and passes onComplete through to
		/// the actor's Move. An unknown actor id is logged, and modes not listed here fall out of
		/// the switch without moving or logging.
		/// </summary>
		public virtual void MoveCharacterRequest(
			int id,
			CharacterDestination destination,
			bool run,
			int priorityDelta,
			Action<int, bool> onComplete)
		{
			ICharacterActor actor;
			if (actors.TryGetValue(id, out actor))
			{
				switch (destination.mode)
				{
					case CharacterDestination.Mode.Coordinates:
						Vector3 position =
							actor.roomConductor.roomObject.transform.TransformPoint(
								actor.roomConductor.coordsMapper.ConvertPositionFromRoomCoordinates(
									destination.coordinates));
						actor.Move(position, run, priorityDelta, onComplete);
						break;
					// Targets the equipment's approach point closest to the actor's current
					// position for the requested exercise tier.
					case CharacterDestination.Mode.Equipment:
						IEquipmentActor equipmentActor = equipmentInteractionProvider.GetEquipmentActor(destination.equipmentId);
						if (equipmentActor != null)
						{
							NavigationPoint navigationPoint = equipmentActor.GetClosestApproachingPoint(actor.position,
								destination.exerciseTier);
							actor.Move(navigationPoint.position, run, priorityDelta, onComplete);
						}
						else
						{
							Debug.LogErrorFormat(
								"Equipment actor with id {0} not found! Cannot move to equipment.",
								destination.equipmentId);
						}
						break;
					case CharacterDestination.Mode.Character:
						ICharacterActor otherCharacterActor;
						if (actors.TryGetValue(destination.characterId, out otherCharacterActor))
						{
							// A distance of zero or less asks for the other actor's nearest point
							// with no distance argument; a positive distance is passed on to
							// GetNearestWorldPoint.
							if (destination.distance <= 0f)
								actor.Move(otherCharacterActor.GetNearestWorldPoint(actor.position), run, priorityDelta,
									onComplete);
							else
								actor.Move(otherCharacterActor.GetNearestWorldPoint(actor.position, destination.distance),
									run, priorityDelta, onComplete);
						}
						else
						{
							Debug.LogErrorFormat(
								"Character actor with id {0} not found! Cannot move to actor.",
								destination.characterId);
						}
						break;
					// The zone is looked up in the room named by the moving actor's own
					// personInfo. Unlike spawning, this overload yields only a point and no
					// rotation.
					case CharacterDestination.Mode.Zone:
						IRoomView roomView = clubInteractionProvider.GetRoom(actor.personInfo.roomName);
						if (roomView != null)
						{
							Vector3 randomPoint;
							if (roomView.GenerateRandomPointInsideZone(destination.zoneName, out randomPoint))
							{
								actor.Move(randomPoint, run, priorityDelta, onComplete);
							}
							else
							{
								Debug.LogErrorFormat("Room Zone named '{0}' not found in room '{1}'.", destination.zoneName,
									actor.roomConductor.roomObject.name);
							}
						}
						else
						{
							Debug.LogErrorFormat("Cannot find room '{0}'.", actor.personInfo.roomName);
						}
						break;
				}
			}
			else
			{
				Debug.LogErrorFormat(
					"Character actor with id {0} not found! Cannot move to destination.", id);
			}
		}

		public virtual void StopCharacterRequest(int id)
		{
			ICharacterActor actor;
			if (actors.TryGetValue(id, out actor))
			{
				actor.StopMovement();
			}
		}

		/// <summary>
		/// Queues the exercise on the actor, refreshes its overhead UI and then raises
		/// onStartExercise; an unknown id does nothing.
		/// </summary>
		public virtual void StartExerciseRequest(int id, int equipmentId, int exerciseTier, int exerciseAnimation,
			float speed)
		{
			ICharacterActor actor;
			if (actors.TryGetValue(id, out actor))
			{
				actor.QueueEquipmentExercise(equipmentId, equipmentInteractionProvider, exerciseTier, exerciseAnimation,
					speed);
				UpdateOverheadUI(actor);

				if (onStartExercise != null)
					onStartExercise(id, equipmentId, exerciseAnimation, speed);
			}
		}

		public virtual void EndExerciseRequest(int id, int equipmentId, Data.Exercise exercise, bool skipped)
		{
			ICharacterActor actor;
			if (actors.TryGetValue(id, out actor))
			{
				actor.QueueEquipmentExerciseEnd(equipmentId, equipmentInteractionProvider);

				// The quest stage is read after the end of the exercise has been queued. In
				// progress: a skipped exercise first asks logic to select the character, then
				// Victory plays once without turning to the camera. Completed: VictoryJump plays
				// with a loop count of -1 while turning toward the camera.
				QuestStage? questStage = logic.GetQuestStage(id);
				if (questStage.HasValue)
				{
					switch (questStage.Value)
					{
						case QuestStage.InProgress:
						{
							if (skipped)
								logic.SelectCharacterRequest(id);

							actor.QueuePlayEmoteAnimation(AnimationSocial.Victory, 1, false, null);
						}
							break;
						case QuestStage.Completed:
						{
							actor.QueuePlayEmoteAnimation(AnimationSocial.VictoryJump, -1, true, null);
						}
							break;
					}
				}

				// The overhead UI is refreshed after any quest emote is queued and before
				// onEndExercise is raised.
				UpdateOverheadUI(actor);

				if (onEndExercise != null)
					onEndExercise(id, equipmentId, exercise, skipped);
			}
		}

		/// <summary>
		/// Passes the emote straight to the actor's queue; an unknown id is ignored without
		/// logging.
		/// </summary>
		public virtual void PlayEmoteAnimationRequest(
			int id,
			AnimationSocial animationId,
			int loopCount,
			bool rotateTowardsCamera,
			Action onComplete)
		{
			ICharacterActor actor;
			if (actors.TryGetValue(id, out actor))
			{
				actor.QueuePlayEmoteAnimation(
					animationId,
					loopCount,
					rotateTowardsCamera,
					onComplete);
			}
		}

		/// <summary>
		/// Mirrors MoveCharacterRequest's resolution of destinations, but targets positions rather
		/// than approach points. Equipment and character modes use the target's position, and zone
		/// mode uses the zone center instead of a random point.
		/// </summary>
		public virtual void PersonLookAtRequest(
			int id,
			CharacterDestination lookAtDestination,
			Action onComplete)
		{
			ICharacterActor actor;
			if (actors.TryGetValue(id, out actor))
			{
				switch (lookAtDestination.mode)
				{
					case CharacterDestination.Mode.Coordinates:
						Vector3 coordinatesPosition =
							actor.roomConductor.coordsMapper.ConvertPositionFromRoomCoordinates(lookAtDestination
								.coordinates);
						Vector3 worldPoint = actor.roomConductor.roomObject.transform.TransformPoint(coordinatesPosition);
						actor.QueueLookAt(worldPoint, onComplete);

						break;
					case CharacterDestination.Mode.Equipment:
						IEquipmentActor equipmentActor =
							equipmentInteractionProvider.GetEquipmentActor(lookAtDestination.equipmentId);
						if (equipmentActor != null)
						{
							actor.QueueLookAt(equipmentActor.position, onComplete);
						}
						else
						{
							Debug.LogErrorFormat(
								"Equipment actor with id {0} not found! Cannot look at equipment.",
								lookAtDestination.equipmentId);
						}
						break;
					case CharacterDestination.Mode.Character:
						ICharacterActor otherCharacterActor;
						if (actors.TryGetValue(lookAtDestination.characterId, out otherCharacterActor))
						{
							actor.QueueLookAt(otherCharacterActor.position, onComplete);
						}
						else
						{
							Debug.LogErrorFormat(
								"Character actor with id {0} not found! Cannot look at actor.",
								lookAtDestination.characterId);
						}
						break;
					case CharacterDestination.Mode.Zone:
						IRoomView roomView = clubInteractionProvider.GetRoom(actor.personInfo.roomName);
						if (roomView != null)
						{
							Vector3 zonePosition;
							if (roomView.GetZoneCenter(lookAtDestination.zoneName, out zonePosition))
							{
								actor.QueueLookAt(zonePosition, onComplete);
							}
							else
							{
								Debug.LogErrorFormat("Room Zone named '{0}' not found in room '{1}'.",
									lookAtDestination.zoneName,
									actor.roomConductor.roomObject.name);
							}
						}
						else
						{
							Debug.LogErrorFormat("Cannot find room '{0}'.", actor.personInfo.roomName);
						}
						break;
				}
			}
			else
			{
				Debug.LogErrorFormat(
					"Character actor with id {0} not found! Cannot look at destination.", id);
			}
		}

		/// <summary>
		/// Builds a hint icon from hintTextIconPrefab and sets its text. The icon is marked as a
		/// front icon only when this character is the one selected in logic.
		/// </summary>
		public virtual void ShowHintOverheadUIIcon(int id, string text)
		{
			ICharacterActor character;
			if (actors.TryGetValue(id, out character))
			{
				OverheadIconInstanceHolder<HintTextIcon> holder =
					new OverheadIconInstanceHolder<HintTextIcon>(hintTextIconPrefab, null, false);
				holder.instance.txtHint.text = text;
				holder.icon.frontIcon = id == logic.selectedCharacterId;

				character.SetOverheadUIIcon(holder, true);
			}
		}

		/// <summary>
		/// The base returns no cursor object for any type; subclasses can override this.
		/// </summary>
		public virtual GameObject GetCursorObject(CharacterCursorType type)
		{
			return null;
		}

		/// <summary>
		/// Returns null for an unknown id, because TryGetValue leaves the out value at its default.
		/// </summary>
		public ICharacterActor GetActor(int id)
		{
			ICharacterActor actor;
			actors.TryGetValue(id, out actor);
			return actor;
		}

		public virtual void KickVisitor(int id)
		{
		}

		public virtual void ClaimVisitorQuest(int id)
		{
		}

		/// <summary>
		/// Rejects PersonData.InvalidId before the dictionary lookup and returns null in that case
		/// or for any unknown id.
		/// </summary>
		ICharacterActor Providers.ICharacterInteractionProvider.GetCharacterActor(int id)
		{
			ICharacterActor actor;
			if (id != PersonData.InvalidId && actors.TryGetValue(id, out actor))
			{
				return actor;
			}

			return null;
		}

		/// <summary>
		/// The base never selects anyone and reports false.
		/// </summary>
		public virtual bool SelectCharacter(int id)
		{
			return false;
		}

		public virtual void DeselectCharacter(int id)
		{
		}

		/// <summary>
		/// When the actor is missing, the bounds are set to default and null is returned, so
		/// callers should check the object before using the bounds.
		/// </summary>
		public virtual GameObject GetPortraitForCharacter(int id, out Bounds portraitHeadBounds)
		{
			ICharacterActor actor;
			if (actors.TryGetValue(id, out actor))
			{
				return actor.GetPortraitObject(out portraitHeadBounds);
			}

			portraitHeadBounds = default(Bounds);
			return null;
		}

		/// <summary>
		/// Bound by event name through the bridge. A known actor plays one Greeting facing the
		/// camera, and then its overhead UI is refreshed.
		/// </summary>
		[BindBridgeEvent("CharacterEnteredRoomEvent")]
		void OnCharacterEnteredRoomEvent(int id)
		{
			ICharacterActor actor;
			if (actors.TryGetValue(id, out actor))
			{
				actor.QueuePlayEmoteAnimation(AnimationSocial.Greeting, 1, true, null);
				UpdateOverheadUI(actor);
			}
		}

		/// <summary>
		/// Goes through the id overload, which skips ids with no actor.
		/// </summary>
		[BindBridgeEvent("CharacterLeavingRoomEvent")]
		void OnCharacterLeavingRoomEvent(int id)
		{
			UpdateOverheadUI(id);
		}

		/// <summary>
		/// Asks the actor to rebuild its appearance; unknown ids are ignored.
		/// </summary>
		[BindBridgeEvent("CharacterAppearanceChangedEvent")]
		void OnCharacterAppearanceChangedEvent(int id)
		{
			ICharacterActor actor;
			if (actors.TryGetValue(id, out actor))
			{
				actor.UpdateAppearance();
			}
		}

		/// <summary>
		/// Added as the click listener on every actor in DoCreateCharacter; the base does nothing.
		/// </summary>
		protected virtual void OnCharacterClick(int actorId, PointerEventData eventData)
		{
		}

		/// <summary>
		/// Hook called after creation, exercise start and end, room entry and leaving, and delayed
		/// updates; the base does nothing.
		/// </summary>
		protected virtual void UpdateOverheadUI(ICharacterActor actor)
		{
		}

		/// <summary>
		/// Events declared in this class can only be invoked here, so these helpers let subclasses
		/// raise them.
		/// </summary>
		protected void SendCharacterSelectedEvent(int id, IPersonInfo personInfo)
		{
			if (onCharacterSelected != null) onCharacterSelected(id, personInfo);
		}

		protected void SendCharacterDeselectedEvent(int id)
		{
			if (onCharacterDeselected != null) onCharacterDeselected(id);
		}

		protected void SendCharacterCreatedEvent(int id, IPersonInfo personInfo)
		{
			if (onCharacterCreated != null) onCharacterCreated(id, personInfo);
		}

		protected void SendCharacterRemovedEvent(int id)
		{
			if (onCharacterRemoved != null) onCharacterRemoved(id);
		}

		protected void SendStartExerciseEvent(int id, int equipmentId, int exerciseAnimation, float speed)
		{
			if (onStartExercise != null) onStartExercise(id, equipmentId, exerciseAnimation, speed);
		}

		protected void SendEndExerciseEvent(int id, int equipmentId, Data.Exercise exercise, bool skipped)
		{
			if (onEndExercise != null) onEndExercise(id, equipmentId, exercise, skipped);
		}

		/// <summary>
		/// A coroutine that a MonoBehaviour must start with StartCoroutine. It works by id, so an
		/// actor removed during the delay is skipped.
		/// </summary>
		protected IEnumerator UpdateOverheadUIAfterDelayTask(int actorId, float delay)
		{
			yield return new WaitForSeconds(delay);
			UpdateOverheadUI(actorId);
		}

		protected void UpdateOverheadUI(int actorId)
		{
			ICharacterActor actor;
			if (actors.TryGetValue(actorId, out actor))
			{
				UpdateOverheadUI(actor);
			}
		}

		/// <summary>
		/// The setup and runtime data are found by the same first-match scan, so both come from the
		/// same index of the setup data set.
		/// </summary>
		private void DoCreateCharacter(int id, IPersonInfo personInfo, IRoomView room, Vector3 worldPosition,
			Quaternion rotation)
		{
			CharacterSetupData setupData = FindCharacterSetupData(personInfo);
			RuntimeCharacterSetupData runtimeSetupData = FindRuntimeCharacterSetupData(personInfo);

			GameObject characterObject = Instantiate(setupData.characterPrefab);
			if (characterObject != null)
			{
				// Names the object with nameFormatString after trimming nameTrimChars from the
				// person's name.
				characterObject.name = string.Format(nameFormatString, id, personInfo.name.Trim(nameTrimChars));

				ICharacterActor character = characterObject.GetComponent<ICharacterActor>();
				if (character != null)
				{
					// The position relay and click listener are hooked before Init. The actor
					// joins the dictionary only after Init, and only if the prefab carries an
					// ICharacterActor component.
					character.onCharacterActorPositionUpdated += OnCharacterActorPositionUpdated;
					character.pointerClickEvent.AddListener(OnCharacterClick);
					character.Init(this, id, personInfo, room.roomConductor, room.actorsDisplayMode, setupData, runtimeSetupData,
						actorSettings, worldPosition,
						rotation);

					actors.Add(id, character);

					// A character created after completing its exercise while its quest is
					// complete resumes the looping VictoryJump, matching the completed branch of
					// EndExerciseRequest.
					if (personInfo.state == PersonState.ExerciseComplete)
					{
						QuestStage? questStage = logic.GetQuestStage(id);
						if (questStage.HasValue && questStage.Value == QuestStage.Completed)
						{
							character.QueuePlayEmoteAnimation(AnimationSocial.VictoryJump, -1, true, null);
						}
					}

					UpdateOverheadUI(character);

					// onCharacterCreated is raised only after the actor is registered and its
					// overhead UI refreshed, so handlers can already find it through GetActor.
					if (onCharacterCreated != null) onCharacterCreated(id, personInfo);
				}
			}
		}

		/// <summary>
		/// Scans the entries in order and returns the first whose characterTypeKey matches the
		/// person, or null if none matches.
		/// </summary>
		private CharacterSetupData FindCharacterSetupData(IPersonInfo personInfo)
		{
			for (int idx = 0; idx < charactersSetupDataSet.charactersSetupData.Length; ++idx)
			{
				if (charactersSetupDataSet.charactersSetupData[idx].characterTypeKey.MatchPerson(personInfo))
				{
					return charactersSetupDataSet.charactersSetupData[idx];
				}
			}

			return null;
		}

		/// <summary>
		/// Uses the same matching as FindCharacterSetupData but returns the runtime entry at that
		/// index. This relies on runtimeCharacterSetupData being aligned with the setup data array.
		/// </summary>
		private RuntimeCharacterSetupData FindRuntimeCharacterSetupData(IPersonInfo personInfo)
		{
			for (int idx = 0; idx < charactersSetupDataSet.charactersSetupData.Length; ++idx)
			{
				if (charactersSetupDataSet.charactersSetupData[idx].characterTypeKey.MatchPerson(personInfo))
				{
					return runtimeCharacterSetupData[idx];
				}
			}

			return null;
		}

		/// <summary>
		/// Activation and deactivation both just recompute the display mode of actors in that room
		/// from the room's current setting.
		/// </summary>
		private void OnRoomActivatedEvent(string roomName)
		{
			UpdateActorsDisplayMode(roomName);
		}

		private void OnRoomDeactivatedEvent(string roomName)
		{
			UpdateActorsDisplayMode(roomName);
		}

		private void OnCharacterActorPositionUpdated(int id, RoomCoordinates position, float heading)
		{
			if (onCharacterPositionUpdated != null) onCharacterPositionUpdated(id, position, heading);
		}

		/// <summary>
		/// Reads actorsDisplayMode from the room after the change and applies it only to actors
		/// whose person lists this room name.
		/// </summary>
		private void UpdateActorsDisplayMode(string roomName)
		{
			IRoomView room = clubInteractionProvider.GetRoom(roomName);
			DisplayMode displayMode = room.actorsDisplayMode;

			foreach (ICharacterActor actor in actors.Values)
			{
				if (actor.personInfo.roomName == roomName)
				{
					actor.SetDisplayMode(displayMode);
				}
			}
		}

		/// <summary>
		/// Returns null with a warning when no setup data exists; otherwise it returns an array of
		/// the same length with matching indices.
		/// </summary>
		private static RuntimeCharacterSetupData[] PrepareRuntimeCharactersSetupData(
			CharacterSetupData[] charactersSetupData)
		{
			if (charactersSetupData.Length > 0)
			{
				RuntimeCharacterSetupData[] data = new RuntimeCharacterSetupData[charactersSetupData.Length];

				for (int idx = 0; idx < charactersSetupData.Length; ++idx)
				{
					RuntimeCharacterSetupData csd = PrepareRuntimeCharacterSetupData(charactersSetupData[idx], idx);
					if (csd != null)
					{
						data[idx] = csd;
					}
					else
					{
						Debug.LogError(
							string.Format(
								"Character Manager: Failed to initialize runtime character data for character at position {0}.",
								idx));
					}
				}

				return data;
			}

			Debug.LogWarning("Character Manager: No character setup data present.");
			return null;
		}

		/// <summary>
		/// Animator parameter hashes are computed only for non-empty names, so an empty name leaves
		/// that hash field at its default value.
		/// </summary>
		private static RuntimeCharacterSetupData PrepareRuntimeCharacterSetupData(CharacterSetupData csd, int characterIdx)
		{
			RuntimeCharacterSetupData data = new RuntimeCharacterSetupData();

			if (csd.animationCategoryParameter.Length > 0)
			{
				data.animationCategoryParameterHash = Animator.StringToHash(csd.animationCategoryParameter);
			}

			if (csd.animationSelectorParameter.Length > 0)
			{
				data.animationSelectorParameterHash = Animator.StringToHash(csd.animationSelectorParameter);
			}

			if ((csd.bodyParts != null) && (csd.bodyParts.Length > 0))
			{
				data.bodyParts = new RuntimeCharacterSetupData.RuntimeBodyPartData[csd.bodyParts.Length];
				for (int idx = 0; idx < csd.bodyParts.Length; ++idx)
				{
					// The array index is cast to PartType, so the bodyParts array must follow the
					// order of that enumeration; for example, entry 0 is treated as the PartType
					// whose value is 0.
					data.bodyParts[idx] =
						PrepareAllRuntimeBodyPartData(csd, characterIdx, (Data.Person.PersonAppearance.BodyPart.PartType) idx);
				}
			}

			if ((csd.animationsSetup != null) && (csd.animationsSetup.Length > 0))
			{
				data.animations = new AnimationClip[csd.animationsSetup.Length][];
				for (int idx = 0; idx < csd.animationsSetup.Length; ++idx)
				{
					// Each animation category index gets its override clips, or null when a
					// category has none.
					data.animations[idx] = GetAnimationsForCategory(csd, idx, characterIdx);
				}
			}

			return data;
		}

		/// <summary>
		/// Returns an empty RuntimeBodyPartData when there are no body parts or the part type lies
		/// outside the array. Otherwise it collects one object array per appearance set and reuses
		/// the texture list's array.
		/// </summary>
		private static RuntimeCharacterSetupData.RuntimeBodyPartData PrepareAllRuntimeBodyPartData(
			CharacterSetupData csd, int characterIdx, Data.Person.PersonAppearance.BodyPart.PartType bodyPartType)
		{
			if ((csd.bodyParts != null) && ((int) bodyPartType < csd.bodyParts.Length))
			{
				CharacterSetupData.BodyPart bodyPart = csd.bodyParts[(int) bodyPartType];
				RuntimeCharacterSetupData.RuntimeBodyPartData data = new RuntimeCharacterSetupData.RuntimeBodyPartData();
				if ((bodyPart.appearanceSets != null) && (bodyPart.appearanceSets.Length > 0))
				{
					data.partSets = new GameObject[bodyPart.appearanceSets.Length][];
					for (int idx = 0; idx < bodyPart.appearanceSets.Length; ++idx)
					{
						data.partSets[idx] = PrepareRuntimeBodyPartData(bodyPart, bodyPartType, characterIdx, idx);
					}
				}

				if (bodyPart.texturesList != null)
				{
					data.partTextures = bodyPart.texturesList.array;
				}

				return data;
			}

			return new RuntimeCharacterSetupData.RuntimeBodyPartData();
		}

		/// <summary>
		/// Returns the objects of one appearance set, or null when the index is out of range or the
		/// set is null.
		/// </summary>
		private static GameObject[] PrepareRuntimeBodyPartData(CharacterSetupData.BodyPart bp,
			Data.Person.PersonAppearance.BodyPart.PartType bodyPartType, int characterIdx, int idx)
		{
			if (idx < bp.appearanceSets.Length)
			{
				GameObjectsList objectsList = bp.appearanceSets[idx];
				if (objectsList != null)
				{
					return objectsList.array;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the category's override clip array, or null when the category index is out of
		/// range or has no overrides.
		/// </summary>
		private static AnimationClip[] GetAnimationsForCategory(CharacterSetupData csd, int categoryIdx, int idx)
		{
			if (categoryIdx < csd.animationsSetup.Length)
			{
				CharacterSetupData.AnimationsSetupData animationSetup = csd.animationsSetup[categoryIdx];
				if (animationSetup.overrideAnimations != null)
				{
					return animationSetup.overrideAnimations.array;
				}
			}

			return null;
		}

		/// <summary>
		/// Empty hook that subclasses can override.
		/// </summary>
		public virtual void WarnSportRoomFull()
		{
		}
	}
}
