/*
 * Builds and drives a character's on-screen body in Unity, along with an optional portrait copy of
 * that body, from setup data and the person's appearance. It picks animations by named category
 * through two animator integer parameters, and it moves the character with a NavMeshAgent through
 * a NavigationController. Requests such as move, stop, emote, look at, and starting or ending an
 * exercise become coroutine jobs in a first-in-first-out list. Only the head job runs, and each
 * finished job starts the next. Init must run before anything else, because it fetches the
 * components, creates the job list and builds the body parts. During an exercise the equipment
 * actor takes the transform, the agent is off and the obstacle is on, and the end job turns these
 * back.
 */
using APIExtensions;
using Data;
using Data.Person;
using Data.Person.Info;
using Data.Room;
using Presentation.Providers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using View.Actions;
using View.Actors.Setup;
using View.Actors.Settings;
using View.AnimatorHelpers;
using View.NavigationHelpers;
using View.Rooms;

namespace View.Actors
{
	/// <summary>
	/// Base class for scene characters. It keeps the built body-part objects, the portrait copy,
	/// the selection cursor and the job queue for one person.
	/// </summary>
	public abstract class CharacterActor : Actor, IActor, ICharacterActor
	{
		/// <summary>
		/// Starting capacity of jobsQueue. The list grows past it if more jobs are waiting.
		/// </summary>
		private static readonly int initialJobsCount = 8;

		private static readonly int maxJobsWarningCount = 20;

		/// <summary>
		/// When set, CustomizeCharacter instantiates this once as an inactive child and builds the
		/// same body parts on it. When null, every portrait step is skipped and GetPortraitObject
		/// returns null.
		/// </summary>
		public GameObject portraitPrefab;

		/// <summary>
		/// Passed to the shared data provider's GetCursorObject when the character becomes
		/// selected.
		/// </summary>
		public CharacterCursorType cursorType;

		/// <summary>
		/// Static per-character setup, read for animation categories, base materials and exercise
		/// approach time.
		/// </summary>
		protected CharacterSetupData characterSetupData;

		/// <summary>
		/// Runtime arrays indexed in step with characterSetupData: part sets and textures per part
		/// type, clips per animation category, and animator parameter hashes.
		/// </summary>
		protected RuntimeCharacterSetupData runtimeCharacterSetupData;

		/// <summary>
		/// Outer index is the part type: 0 holds head variations per visible mood, 1 holds torso
		/// variations per body type, and 2 holds leg variations per body type. It stays null until
		/// the first CustomizeCharacter, which treats null as "not built yet".
		/// </summary>
		protected GameObject[][] bodyParts;

		protected Animator animator;

		protected NavMeshAgent navMeshAgent;

		protected NavMeshObstacle navMeshObstacle;

		/// <summary>
		/// Element 0 is the job currently running. The rest wait in order and are started one at a
		/// time by EndCurrentJob.
		/// </summary>
		protected List<IEnumerator> jobsQueue;

		protected NavigationController navigationController;

		protected CharacterActorSettings actorSettings;

		/// <summary>
		/// Cursor borrowed from the shared provider while selected. Null means no cursor is held.
		/// </summary>
		protected GameObject assignedCursor;

		protected GameObject portraitInstance;

		/// <summary>
		/// Same layout as bodyParts, but for portraitInstance. It exists exactly when
		/// portraitInstance was created.
		/// </summary>
		protected GameObject[][] portraitBodyParts;

		/// <summary>
		/// Scratch block shared by all part setups. It is cleared before each material is filled,
		/// so no value leaks from one part to the next.
		/// </summary>
		protected MaterialPropertyBlock commonMaterialPropertyBlock;

		protected AnimationCompleteRouter animationCompleteRouter;

		/// <summary>
		/// Layer captured in Awake and restored by UpdateVisibility whenever the display mode is
		/// not Hidden.
		/// </summary>
		protected int originalLayer;

		/// <summary>
		/// Raised at the end of each StopMovementJob with the actor id, rounded room coordinates
		/// and the Y rotation.
		/// </summary>
		public event CharacterActorPositionUpdated onCharacterActorPositionUpdated;

		public IPersonInfo personInfo { get; private set; }

		protected CharacterActor()
		{
		}

		/// <summary>
		/// Records the layer before any UpdateVisibility call can change it.
		/// </summary>
		private void Awake()
		{
			base.Awake();
			originalLayer = base.gameObject.layer;
		}

		private void Start()
		{
		}

		/// <summary>
		/// Returns the selection cursor to its provider and destroys the portrait before the base
		/// destroy runs.
		/// </summary>
		public override void Destroy()
		{
			HideSelectionCursor();
			if (portraitInstance != null)
			{
				UnityEngine.Object.Destroy(portraitInstance);
				portraitInstance = null;
			}
			base.Destroy();
		}

		/// <summary>
		/// Order matters here. personInfo, setup data, settings and the property block must all be
		/// set before CustomizeCharacter reads them, and jobsQueue must exist before any Queue
		/// call.
		/// </summary>
		void ICharacterActor.Init(ICharacterActorSharedDataProvider sharedDataProvider, int id, IPersonInfo personInfo, RoomConductor roomConductor, DisplayMode displayMode, CharacterSetupData characterSetupData, RuntimeCharacterSetupData runtimeCharacterSetup, CharacterActorSettings actorSettings, Vector3 worldPosition, Quaternion rotation)
		{
			base.transform.position = worldPosition;
			base.transform.rotation = rotation;
			Init(sharedDataProvider, id, roomConductor, displayMode, true);
			this.personInfo = personInfo;
			this.characterSetupData = characterSetupData;
			runtimeCharacterSetupData = runtimeCharacterSetup;
			this.actorSettings = actorSettings;
			assignedCursor = null;
			jobsQueue = new List<IEnumerator>(initialJobsCount);
			commonMaterialPropertyBlock = new MaterialPropertyBlock();
			animator = GetComponent<Animator>();
			navMeshAgent = base.gameObject.GetComponent<NavMeshAgent>();
			navMeshObstacle = base.gameObject.GetComponent<NavMeshObstacle>();
			navigationController = base.gameObject.GetComponent<NavigationController>();
			animationCompleteRouter = base.gameObject.GetComponent<AnimationCompleteRouter>();
			// Routes navigation updates to OnNavigationUpdated. Actors without a
			// NavigationController skip this, and their movement jobs later do nothing.
			if (navigationController != null)
			{
				navigationController.OnUpdate = OnNavigationUpdated;
			}
			CustomizeCharacter();
			if (animator != null && animator.runtimeAnimatorController != null)
			{
				// Clones the controller after the parts are built. The override-clip writes in
				// SetAnimation then change only this actor's copy, not the shared asset.
				animator.runtimeAnimatorController = UnityEngine.Object.Instantiate(animator.runtimeAnimatorController);
			}
			// The agent is switched on only in these walking-related states. In other states, such
			// as an exercise in progress, the component keeps whatever enabled state it already
			// had.
			if (personInfo.state == PersonState.Idle || personInfo.state == PersonState.Entering || personInfo.state == PersonState.ExerciseComplete || personInfo.state == PersonState.Leaving)
			{
				navMeshAgent.enabled = true;
			}
			// The idle animation is set directly here, not through the job queue.
			if (personInfo.state == PersonState.Idle)
			{
				SetAnimation("IdleComplete");
			}
			UpdateVisibility();
		}

		/// <summary>
		/// Selecting shows the cursor and reacts only in the Idle or ExerciseComplete state, while
		/// deselecting always hides the cursor. The overhead icon's front flag follows the
		/// selection in both cases.
		/// </summary>
		public override void SetSelection(bool selected)
		{
			if (selected)
			{
				if (personInfo.state == PersonState.Idle || personInfo.state == PersonState.ExerciseComplete)
				{
					ShowSelectionCursor();
					SelectionPingScale();
					// Queued, so the passive idle stop runs only after any jobs already waiting.
					QueueJob(StopMovementJob(true));
					RotateTowardsCamera();
				}
			}
			else
			{
				HideSelectionCursor();
			}
			if (currentOverheadUIIcon != null)
				currentOverheadUIIcon.frontIcon = selected;
		}

		public override void SetDisplayMode(DisplayMode displayMode)
		{
			base.SetDisplayMode(displayMode);
			UpdateVisibility();
		}

		/// <summary>
		/// The move is queued behind the current jobs. It does not interrupt them.
		/// </summary>
		void ICharacterActor.Move(Vector3 targetWorldPos, bool run, int priorityDelta, Action<int, bool> onMovementComplete)
		{
			QueueJob(StartMovementJob(targetWorldPos, run, priorityDelta, onMovementComplete));
		}

		void ICharacterActor.StopMovement()
		{
			QueueJob(StopMovementJob());
		}

		public void RotateTowardsCamera()
		{
			DoLookAt(Camera.main.transform.position, actorSettings.rotateToCameraSpeed, null);
		}

		/// <summary>
		/// The ping runs only when both the scale and the time are positive. setLoopPingPong(1)
		/// tweens out to the target scale and back once.
		/// </summary>
		public void SelectionPingScale()
		{
			if (actorSettings.selectionPingScale.magnitude > 0f && actorSettings.selectionPingTime > 0f)
			{
				LeanTween.scale(base.gameObject, actorSettings.selectionPingScale, actorSettings.selectionPingTime).setLoopPingPong(1);
			}
		}

		/// <summary>
		/// The turn toward the camera is requested first, so when it is queued (speed above 0) it
		/// finishes before the emote starts.
		/// </summary>
		public void QueuePlayEmoteAnimation(AnimationSocial animationId, int loopCount, bool rotateTowardsCamera, Action onComplete)
		{
			if (rotateTowardsCamera)
			{
				DoLookAt(Camera.main.transform.position, actorSettings.rotateToCameraSpeed, null);
			}
			QueueJob(PlayEmoteAnimationJob(animationId, loopCount, onComplete));
		}

		/// <summary>
		/// Despite the name, this queues nothing when the rotation speed is 0 or no turn is needed.
		/// In those cases onComplete runs at once.
		/// </summary>
		public void QueueLookAt(Vector3 worldLookAtPosition, Action onComplete)
		{
			DoLookAt(worldLookAtPosition, actorSettings.interactionRotationSpeed, onComplete);
		}

		void ICharacterActor.QueueEquipmentExercise(int equipmentId, IEquipmentInteractionProvider equipmentInteractionProvider, int exerciseTier, int exerciseAnimation, float exerciseSpeed)
		{
			QueueJob(StartEquipmentExerciseJob(equipmentInteractionProvider, equipmentId, exerciseTier, exerciseAnimation, exerciseSpeed));
		}

		void ICharacterActor.QueueEquipmentExerciseEnd(int equipmentId, IEquipmentInteractionProvider equipmentInteractionProvider)
		{
			QueueJob(EndEquipmentExerciseJob(equipmentInteractionProvider, equipmentId));
		}

		/// <summary>
		/// Bounds come from the portrait head for the current visible mood. Their center is
		/// replaced by that head's local position minus the actor's local position. AlwaysAnimate
		/// keeps the portrait animating while it is shown; ReleasePortraitObject sets it back.
		/// Without a portrait, this returns null and default bounds.
		/// </summary>
		public virtual GameObject GetPortraitObject(out Bounds headBounds)
		{
			headBounds = default(Bounds);
			if (portraitInstance != null)
			{
				int moodIdx = (int)personInfo.appearance.visibleMood;
				GameObject[] headVariations = portraitBodyParts[0];
				GameObject head = headVariations[moodIdx];
				if (head != null)
				{
					Renderer headRenderer = head.GetComponent<Renderer>();
					if (headRenderer != null)
					{
						headBounds = headRenderer.bounds;
						headBounds.center = headRenderer.transform.localPosition - base.gameObject.transform.localPosition;
					}
				}
				Animator portraitAnimator = portraitInstance.GetComponent<Animator>();
				if (portraitAnimator != null)
					portraitAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			}
			return portraitInstance;
		}

		/// <summary>
		/// Hides the portrait and re-parents it under the actor with its local transform values
		/// unchanged. The animator goes back to culling transform updates.
		/// </summary>
		void ICharacterActor.ReleasePortraitObject()
		{
			if (portraitInstance != null)
			{
				portraitInstance.SetActive(false);
				portraitInstance.transform.SetParent(base.transform, false);
				Animator portraitAnimator = portraitInstance.GetComponent<Animator>();
				if (portraitAnimator != null)
					portraitAnimator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
			}
		}

		/// <summary>
		/// Uses the agent radius both as the distance threshold and as the offset length.
		/// </summary>
		Vector3 ICharacterActor.GetNearestWorldPoint(Vector3 position)
		{
			return GetNearestWorldPoint(position, navMeshAgent.radius);
		}

		/// <summary>
		/// Returns the point at customRadius from the actor toward position, but only if position
		/// is at least the agent radius away. Otherwise, or without an agent, it returns the
		/// actor's own position. Example: actor at the origin, position (3,0,4), distance 5, agent
		/// radius 0.5, customRadius 1 gives (0.6,0,0.8).
		/// </summary>
		public Vector3 GetNearestWorldPoint(Vector3 position, float customRadius)
		{
			Vector3 offset = position - base.transform.position;
			float distance = offset.magnitude;
			if (navMeshAgent != null && distance >= navMeshAgent.radius)
			{
				return base.transform.position + offset.normalized * customRadius;
			}
			return base.transform.position;
		}

		void ICharacterActor.UpdateAppearance()
		{
			CustomizeCharacter();
		}

		/// <summary>
		/// Linear search by category name. The found index is also used as the index into the
		/// runtime clip arrays, so both arrays must share one order. On a miss it returns null and
		/// -1.
		/// </summary>
		private static CharacterSetupData.AnimationsSetupData GetAnimationSetupData(CharacterSetupData characterSetupData, string category, out int runtimeCategoryIdx)
		{
			for (int i = 0; i < characterSetupData.animationsSetup.Length; i++)
			{
				if (characterSetupData.animationsSetup[i].name == category)
				{
					runtimeCategoryIdx = i;
					return characterSetupData.animationsSetup[i];
				}
			}
			runtimeCategoryIdx = -1;
			return null;
		}

		/// <summary>
		/// Callers pass only an index that GetAnimationSetupData found, so it is never negative. A
		/// missing runtime entry or clip yields null, and the caller then leaves the override clip
		/// unchanged.
		/// </summary>
		private AnimationClip SelectAnimationClip(int runtimeCategoryIdx, int animationIdx)
		{
			if (runtimeCategoryIdx < runtimeCharacterSetupData.animations.Length && runtimeCharacterSetupData.animations[runtimeCategoryIdx] != null)
			{
				AnimationClip[] clips = runtimeCharacterSetupData.animations[runtimeCategoryIdx];
				if (animationIdx >= 0 && animationIdx < clips.Length && clips[animationIdx] != null)
				{
					return clips[animationIdx];
				}
			}
			return null;
		}

		/// <summary>
		/// The first call, with bodyParts null, builds every part for the actor and the portrait.
		/// Later calls do not rebuild meshes. They only switch on the variation that matches the
		/// current mood (heads) or body type (torso and legs), switch off the others, and refresh
		/// that variation's material and texture.
		/// </summary>
		private void CustomizeCharacter()
		{
			// Sizes the outer arrays. Only indices 0 to 2 are filled below.
			int partTypesCount = Enum.GetValues(typeof(PersonAppearance.BodyPart.PartType)).Length;
			if (bodyParts != null)
			{
				int headCount = bodyParts[0] != null ? bodyParts[0].Length : 0;
				for (int i = 0; i < headCount; i++)
				{
					GameObject head = bodyParts[0][i];
					if (head != null)
					{
						if (i == (int)personInfo.appearance.visibleMood)
						{
							UpdateBodyPartVariation(head, PersonAppearance.BodyPart.PartType.Head);
						}
						head.SetActive(i == (int)personInfo.appearance.visibleMood);
					}
				}
				// Safe to index portraitBodyParts here, because it is created together with
				// portraitInstance.
				if (portraitInstance != null)
				{
					int portraitHeadCount = portraitBodyParts[0] != null ? portraitBodyParts[0].Length : 0;
					for (int j = 0; j < portraitHeadCount; j++)
					{
						GameObject portraitHead = portraitBodyParts[0][j];
						if (portraitHead != null)
						{
							if (j == (int)personInfo.appearance.visibleMood)
							{
								UpdateBodyPartVariation(portraitHead, PersonAppearance.BodyPart.PartType.Head);
							}
							portraitHead.SetActive(j == (int)personInfo.appearance.visibleMood);
						}
					}
				}
				// Torso and legs are both chosen by bodyType. Only heads follow the visible mood.
				int torsoCount = bodyParts[1] != null ? bodyParts[1].Length : 0;
				for (int k = 0; k < torsoCount; k++)
				{
					GameObject torso = bodyParts[1][k];
					if (torso != null)
					{
						if (k == (int)personInfo.appearance.bodyType)
						{
							UpdateBodyPartVariation(torso, PersonAppearance.BodyPart.PartType.Torso);
						}
						torso.SetActive(k == (int)personInfo.appearance.bodyType);
					}
				}
				if (portraitInstance != null)
				{
					int portraitTorsoCount = portraitBodyParts[1] != null ? portraitBodyParts[1].Length : 0;
					for (int l = 0; l < portraitTorsoCount; l++)
					{
						GameObject portraitTorso = portraitBodyParts[1][l];
						if (portraitTorso != null)
						{
							if (l == (int)personInfo.appearance.bodyType)
							{
								UpdateBodyPartVariation(portraitTorso, PersonAppearance.BodyPart.PartType.Torso);
							}
							portraitTorso.SetActive(l == (int)personInfo.appearance.bodyType);
						}
					}
				}
				int legsCount = bodyParts[2] != null ? bodyParts[2].Length : 0;
				for (int m = 0; m < legsCount; m++)
				{
					GameObject legs = bodyParts[2][m];
					if (legs != null)
					{
						if (m == (int)personInfo.appearance.bodyType)
						{
							UpdateBodyPartVariation(legs, PersonAppearance.BodyPart.PartType.Legs);
						}
						legs.SetActive(m == (int)personInfo.appearance.bodyType);
					}
				}
				if (portraitInstance != null)
				{
					int portraitLegsCount = portraitBodyParts[2] != null ? portraitBodyParts[2].Length : 0;
					for (int n = 0; n < portraitLegsCount; n++)
					{
						GameObject portraitLegs = portraitBodyParts[2][n];
						if (portraitLegs != null)
						{
							if (n == (int)personInfo.appearance.bodyType)
							{
								UpdateBodyPartVariation(portraitLegs, PersonAppearance.BodyPart.PartType.Legs);
							}
							portraitLegs.SetActive(n == (int)personInfo.appearance.bodyType);
						}
					}
				}
			}
			else
			{
				bodyParts = new GameObject[partTypesCount][];
				if (portraitPrefab != null)
				{
					// The portrait starts inactive and is parented with local values kept, so it
					// stays hidden until GetPortraitObject's caller shows it.
					portraitInstance = (GameObject)UnityEngine.Object.Instantiate(portraitPrefab, Vector3.zero, Quaternion.identity);
					portraitInstance.SetActive(false);
					portraitInstance.transform.SetParent(base.transform, false);
					portraitBodyParts = new GameObject[partTypesCount][];
				}
				// One name per VisibleMood value. variationNames[i] is read for each variation, so
				// the name count must cover every part set.
				string[] moodNames = Enum.GetNames(typeof(PersonAppearance.VisibleMood));
				// A null result, for example when meshIdx is out of range, leaves that slot null.
				// The update branch then treats the slot as having zero variations.
				bodyParts[0] = SetupCharacterBodyPartVariationsList(base.gameObject, characterSetupData, ref runtimeCharacterSetupData, personInfo.appearance, PersonAppearance.BodyPart.PartType.Head, commonMaterialPropertyBlock, moodNames, (int)personInfo.appearance.visibleMood);
				if (portraitInstance != null)
				{
					portraitBodyParts[0] = SetupCharacterBodyPartVariationsList(portraitInstance, characterSetupData, ref runtimeCharacterSetupData, personInfo.appearance, PersonAppearance.BodyPart.PartType.Head, commonMaterialPropertyBlock, moodNames, (int)personInfo.appearance.visibleMood);
				}
				string[] bodyTypeNames = Enum.GetNames(typeof(PersonAppearance.BodyType));
				bodyParts[1] = SetupCharacterBodyPartVariationsList(base.gameObject, characterSetupData, ref runtimeCharacterSetupData, personInfo.appearance, PersonAppearance.BodyPart.PartType.Torso, commonMaterialPropertyBlock, bodyTypeNames, (int)personInfo.appearance.bodyType);
				if (portraitInstance != null)
				{
					portraitBodyParts[1] = SetupCharacterBodyPartVariationsList(portraitInstance, characterSetupData, ref runtimeCharacterSetupData, personInfo.appearance, PersonAppearance.BodyPart.PartType.Torso, commonMaterialPropertyBlock, bodyTypeNames, (int)personInfo.appearance.bodyType);
				}
				bodyParts[2] = SetupCharacterBodyPartVariationsList(base.gameObject, characterSetupData, ref runtimeCharacterSetupData, personInfo.appearance, PersonAppearance.BodyPart.PartType.Legs, commonMaterialPropertyBlock, bodyTypeNames, (int)personInfo.appearance.bodyType);
				if (portraitInstance != null)
				{
					portraitBodyParts[2] = SetupCharacterBodyPartVariationsList(portraitInstance, characterSetupData, ref runtimeCharacterSetupData, personInfo.appearance, PersonAppearance.BodyPart.PartType.Legs, commonMaterialPropertyBlock, bodyTypeNames, (int)personInfo.appearance.bodyType);
				}
			}
			// Rebinds, so the animator picks up the renderers just added or changed.
			if (animator != null)
			{
				animator.Rebind();
			}
			if (portraitInstance != null)
			{
				// New parts start on the default layer. This moves the whole portrait hierarchy to
				// the portrait root's layer.
				portraitInstance.transform.SetLayerRecursive(portraitInstance.layer);
				Animator portraitAnimator = portraitInstance.GetComponent<Animator>();
				if (portraitAnimator != null)
					portraitAnimator.Rebind();
				// Material replacement runs only when a policy name is configured.
				if (actorSettings.portraitMaterialPolicyName != string.Empty)
				{
					MaterialsReplacement materialsReplacement = portraitInstance.GetComponent<MaterialsReplacement>();
					if (materialsReplacement != null)
					{
						materialsReplacement.ReplaceMaterials(actorSettings.portraitMaterialPolicyName, null);
					}
				}
			}
		}

		/// <summary>
		/// Hidden mode moves the actor and its children to the layer named "Hidden". Any other mode
		/// restores originalLayer. The portrait child is skipped, so it keeps the layer set in
		/// CustomizeCharacter.
		/// </summary>
		private void UpdateVisibility()
		{
			int layer = (displayMode != DisplayMode.Hidden) ? originalLayer : LayerMask.NameToLayer("Hidden");
			base.gameObject.layer = layer;
			foreach (Transform child in base.transform)
			{
				if (portraitInstance == null || !ReferenceEquals(child, portraitInstance.transform))
				{
					child.SetLayerRecursive(layer);
				}
			}
		}

		/// <summary>
		/// Looks up the category, sets the animator speed, and then either swaps a clip into the
		/// override controller or just writes the category and selector integers. It returns the
		/// category index, or -1 when there is no animator or the category is unknown. Example:
		/// SetAnimation("Walking", 1) sets the category parameter to Walking's value and the
		/// selector to 1. The default animationIdx of -1 is written as the selector as-is.
		/// </summary>
		private int SetAnimation(string categoryName, int animationIdx = -1, float speed = 1f)
		{
			// Warns when an agent path is active and a category other than "Walking" is set. The
			// animation is still applied.
			if (navMeshAgent != null && navMeshAgent.enabled && navMeshAgent.hasPath && categoryName != "Walking")
			{
				Debug.LogWarningFormat("CharacterActor.SetAnimation: NavMeshAgent is active when you're trying to set animation!", base.gameObject.name);
			}
			if (animator == null)
			{
				return -1;
			}
			int runtimeCategoryIdx;
			CharacterSetupData.AnimationsSetupData animationSetupData = GetAnimationSetupData(characterSetupData, categoryName, out runtimeCategoryIdx);
			if (animationSetupData == null)
			{
				return runtimeCategoryIdx;
			}
			animator.speed = speed;
			switch (animationSetupData.mode)
			{
			case CharacterSetupData.AnimationsSetupData.Mode.OverrideAnimationClip:
				// In override mode with an empty override clip name, only the speed changes.
				// Neither integer parameter is written.
				if (animationSetupData.overrideClipName.Length > 0)
				{
					AnimatorOverrideController animatorOverrideController = animator.runtimeAnimatorController as AnimatorOverrideController;
					if (animatorOverrideController != null)
					{
						AnimationClip animationClip = SelectAnimationClip(runtimeCategoryIdx, animationIdx);
						if (animationClip != null)
						{
							animatorOverrideController[animationSetupData.overrideClipName] = animationClip;
							// Rebinds after a clip swap, so the new clip takes effect.
							animator.Rebind();
						}
					}
					animator.SetInteger(runtimeCharacterSetupData.animationCategoryParameterHash, animationSetupData.categoryParameterValue);
					animator.SetInteger(runtimeCharacterSetupData.animationSelectorParameterHash, animationIdx);
				}
				break;
			case CharacterSetupData.AnimationsSetupData.Mode.SetSelectorParameterIndex:
				animator.SetInteger(runtimeCharacterSetupData.animationCategoryParameterHash, animationSetupData.categoryParameterValue);
				animator.SetInteger(runtimeCharacterSetupData.animationSelectorParameterHash, animationIdx);
				break;
			}
			return runtimeCategoryIdx;
		}

		/// <summary>
		/// True only when both animator integers already equal this category's value and the given
		/// index. StartMovementJob uses this to avoid restarting the walk or run transition.
		/// </summary>
		private bool IsAnimation(string categoryName, int animationIdx)
		{
			if (animator != null)
			{
				int runtimeCategoryIdx;
				CharacterSetupData.AnimationsSetupData animationSetupData = GetAnimationSetupData(characterSetupData, categoryName, out runtimeCategoryIdx);
				if (animationSetupData == null)
				{
					return false;
				}
				return animator.GetInteger(runtimeCharacterSetupData.animationCategoryParameterHash) == animationSetupData.categoryParameterValue && animator.GetInteger(runtimeCharacterSetupData.animationSelectorParameterHash) == animationIdx;
			}
			return false;
		}

		/// <summary>
		/// Same check as the name overload, but by setup index. Out-of-range indices return false.
		/// </summary>
		private bool IsAnimation(int categoryIdx, int animationIdx)
		{
			if (animator != null)
			{
				if (categoryIdx >= 0 && categoryIdx < characterSetupData.animationsSetup.Length)
				{
					CharacterSetupData.AnimationsSetupData animationsSetupData = characterSetupData.animationsSetup[categoryIdx];
					return animator.GetInteger(runtimeCharacterSetupData.animationCategoryParameterHash) == animationsSetupData.categoryParameterValue && animator.GetInteger(runtimeCharacterSetupData.animationSelectorParameterHash) == animationIdx;
				}
			}
			return false;
		}

		/// <summary>
		/// Starts a coroutine only when the list goes from empty to one job. Otherwise the job
		/// waits until EndCurrentJob reaches it.
		/// </summary>
		private void QueueJob(IEnumerator jobCoroutine)
		{
			jobsQueue.Add(jobCoroutine);
			if (jobsQueue.Count == 1)
				StartCoroutine(JobWrapper(jobsQueue[0]));
		}

		/// <summary>
		/// Removes the finished head and starts the next job, keeping at most one job coroutine
		/// running at a time.
		/// </summary>
		private void EndCurrentJob()
		{
			if (jobsQueue.Count > 0)
			{
				jobsQueue.RemoveAt(0);
				if (jobsQueue.Count > 0)
					StartCoroutine(JobWrapper(jobsQueue[0]));
			}
		}

		/// <summary>
		/// Steps the inner job by hand and passes each yield through to Unity. When the job
		/// completes, the queue advances.
		/// </summary>
		private IEnumerator JobWrapper(IEnumerator jobCoroutine)
		{
			while (jobCoroutine.MoveNext())
			{
				yield return jobCoroutine.Current;
			}
			EndCurrentJob();
		}

		/// <summary>
		/// Waits until the rotation tween is done before calling onComplete. A following queued job
		/// therefore begins only after the turn.
		/// </summary>
		private IEnumerator LookAtJob(float time, Vector3 eulerAngles, Action onComplete)
		{
			int id = LeanTween.rotate(base.gameObject, eulerAngles, time).id;
			yield return new WaitUntil(() => (!LeanTween.isTweening(id)));
			if (onComplete != null)
				onComplete();
		}

		/// <summary>
		/// Runs in two phases. First it moves or snaps to the approach point for the tier. Then it
		/// calls StartUsingEquipment, sets the "Equipment" animation, and moves to the returned
		/// working point. The agent is switched off and the obstacle on before anything moves. The
		/// equipment actor is looked up again for the second phase, and a miss in either phase logs
		/// an error.
		/// </summary>
		private IEnumerator StartEquipmentExerciseJob(IEquipmentInteractionProvider equipmentInteractionProvider, int equipmentId, int exerciseTier, int exerciseAnimation, float exerciseSpeed)
		{
			if (navMeshAgent != null)
			{
				navMeshAgent.enabled = false;
			}
			if (navMeshObstacle != null)
			{
				navMeshObstacle.enabled = true;
			}
			IEquipmentActor equipmentActor = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
			if (equipmentActor != null)
			{
				NavigationPoint enterPoint = equipmentActor.GetClosestApproachingPoint(base.transform.position, exerciseTier);
				equipmentActor = null;
				// Epsilon checks skip the move when the character is already at the point. A
				// non-positive approach time snaps there instead of tweening.
				if ((enterPoint.position - base.transform.position).sqrMagnitude > Mathf.Epsilon || Quaternion.Angle(enterPoint.rotation, base.transform.rotation) > Mathf.Epsilon)
				{
					if (characterSetupData.exerciseApproachTransitionTime > 0f)
					{
						int movementTweenId = LeanTween.move(base.gameObject, enterPoint.position, characterSetupData.exerciseApproachTransitionTime).id;
						int rotationTweenId = LeanTween.rotate(base.gameObject, enterPoint.rotation.eulerAngles, characterSetupData.exerciseApproachTransitionTime).id;
						yield return new WaitUntil(() => (!LeanTween.isTweening(movementTweenId) && !LeanTween.isTweening(rotationTweenId)));
					}
					else
					{
						base.transform.position = enterPoint.position;
						base.transform.rotation = enterPoint.rotation;
					}
				}
			}
			else
			{
				UnityEngine.Debug.LogErrorFormat("CharacterActor.StartEquipmentExerciseJob: Equipment actor with id {0} not found! Cannot start exercise.", equipmentId);
			}
			equipmentActor = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
			if (equipmentActor != null)
			{
				// The shadow is hidden for the exercise, and EndEquipmentExerciseJob shows it
				// again.
				if (shadowRenderer != null)
				{
					shadowRenderer.gameObject.SetActive(false);
				}
				NavigationPoint workingPoint = equipmentActor.StartUsingEquipment(base.transform, exerciseTier);
				SetAnimation("Equipment", exerciseAnimation, exerciseSpeed);
				// Points the base class's event redirection at the equipment object.
				// EndEquipmentExerciseJob clears it.
				eventRedirectionTarget = equipmentActor.gameObject;
				equipmentActor = null;
				if ((workingPoint.position - base.transform.position).sqrMagnitude > Mathf.Epsilon || Quaternion.Angle(workingPoint.rotation, base.transform.rotation) > Mathf.Epsilon)
				{
					// An id of 0 stands for "no tween started" in this job. A negative transition
					// time neither tweens nor snaps that position or rotation.
					int movementTweenId2 = 0;
					if (workingPoint.movementTransitionTime > 0f)
					{
						movementTweenId2 = LeanTween.move(base.gameObject, workingPoint.position, workingPoint.movementTransitionTime).id;
					}
					else if (workingPoint.movementTransitionTime == 0f)
					{
						base.transform.position = workingPoint.position;
					}
					int rotationTweenId2 = 0;
					if (workingPoint.rotationTransitionTime > 0f)
					{
						Quaternion originalRotation = base.transform.rotation;
						// Rotation goes through a 0-to-1 value tween, lerping from the captured
						// start rotation to the working rotation on each update.
						rotationTweenId2 = LeanTween.value(base.gameObject, 0f, 1f, workingPoint.rotationTransitionTime).setOnUpdate(delegate(float x)
						{
							base.transform.rotation = Quaternion.LerpUnclamped(originalRotation, workingPoint.rotation, x);
						}).id;
					}
					else if (workingPoint.rotationTransitionTime == 0f)
					{
						base.transform.rotation = workingPoint.rotation;
					}
					// Waits only if at least one tween was started. Snapped positions and
					// rotations finish at once.
					if (movementTweenId2 != 0 || rotationTweenId2 != 0)
					{
						yield return new WaitUntil(() => ((movementTweenId2 == 0 || !LeanTween.isTweening(movementTweenId2)) && (rotationTweenId2 == 0 || !LeanTween.isTweening(rotationTweenId2))));
					}
				}
			}
			else
			{
				UnityEngine.Debug.LogErrorFormat("CharacterActor.StartEquipmentExerciseJob: Equipment actor with id {0} not found! Cannot start exercise.", equipmentId);
			}
		}

		/// <summary>
		/// Reverses the exercise setup. It shows the shadow again, releases the equipment, clears
		/// the redirection, turns off the obstacle, sets idle, and moves to the leaving point. Only
		/// after the idle transition on layer 0 finishes does it switch the agent back on. If the
		/// equipment actor is missing, it logs an error and none of this happens.
		/// </summary>
		private IEnumerator EndEquipmentExerciseJob(IEquipmentInteractionProvider equipmentInteractionProvider, int equipmentId)
		{
			IEquipmentActor equipmentActor = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
			if (equipmentActor != null)
			{
				if (shadowRenderer != null)
				{
					shadowRenderer.gameObject.SetActive(true);
				}
				equipmentActor.StopUsingEquipment();
				eventRedirectionTarget = null;
				if (navMeshObstacle != null)
				{
					navMeshObstacle.enabled = false;
				}
				SetAnimation("IdleComplete");
				NavigationPoint navPoint = equipmentActor.GetLeavingPoint(base.transform.position);
				if ((navPoint.position - base.transform.position).sqrMagnitude > Mathf.Epsilon || Quaternion.Angle(navPoint.rotation, base.transform.rotation) > Mathf.Epsilon)
				{
					int movementTweenId = 0;
					if (navPoint.movementTransitionTime > 0f)
					{
						movementTweenId = LeanTween.move(base.gameObject, navPoint.position, navPoint.movementTransitionTime).id;
					}
					else if (navPoint.movementTransitionTime == 0f)
					{
						base.transform.position = navPoint.position;
					}
					int rotationTweenId = 0;
					if (navPoint.rotationTransitionTime > 0f)
					{
						Quaternion originalRotation = base.transform.rotation;
						rotationTweenId = LeanTween.value(base.gameObject, 0f, 1f, navPoint.rotationTransitionTime).setOnUpdate(delegate(float x)
						{
							base.transform.rotation = Quaternion.LerpUnclamped(originalRotation, navPoint.rotation, x);
						}).id;
					}
					else if (navPoint.rotationTransitionTime == 0f)
					{
						base.transform.rotation = navPoint.rotation;
					}
					if (movementTweenId != 0 || rotationTweenId != 0)
					{
						equipmentActor = null;
						yield return new WaitUntil(() => ((movementTweenId == 0 || !LeanTween.isTweening(movementTweenId)) && (rotationTweenId == 0 || !LeanTween.isTweening(rotationTweenId))));
					}
				}
				equipmentActor = null;
				yield return new WaitUntil(() => (!animator.IsInTransition(0)));
				if (navMeshAgent != null)
				{
					navMeshAgent.enabled = true;
				}
			}
			else
			{
				UnityEngine.Debug.LogErrorFormat("CharacterActor.EndEquipmentExerciseJob: Equipment actor with id {0} not found! Cannot end exercise.", equipmentId);
			}
		}

		/// <summary>
		/// If the target is farther than the stopping distance (or epsilon when that distance is
		/// 0), it first turns toward the target, then sets walk (selector 0) or run (selector 1),
		/// then hands off to NavigateTo. The job ends right after the hand-off, so later queued
		/// jobs can run while the character is still walking. Example: a 90-degree turn at
		/// moveStartRotationSpeed 180 takes 0.5 s.
		/// </summary>
		private IEnumerator StartMovementJob(Vector3 targetWorldPos, bool run, int priorityDelta, Action<int, bool> onMovementComplete)
		{
			if (navMeshAgent != null && navigationController != null)
			{
				Vector3 direction = targetWorldPos - base.transform.position;
				float minDistance = (!(navMeshAgent.stoppingDistance > 0f)) ? Mathf.Epsilon : navMeshAgent.stoppingDistance;
				if (direction.magnitude > minDistance)
				{
					navMeshAgent.updateRotation = true;
					if (actorSettings.moveStartRotationSpeed > 0f)
					{
						Vector3 horizontalDirection = direction.normalized;
						// Only the horizontal direction is used for the turn. A target straight
						// above or below skips it.
						horizontalDirection.y = 0f;
						if (horizontalDirection != Vector3.zero)
						{
							Quaternion desiredRotation = Quaternion.LookRotation(horizontalDirection);
							float startAngle = Quaternion.Angle(desiredRotation, base.transform.rotation);
							if (startAngle > 0f)
							{
								float startTime = 1f / actorSettings.moveStartRotationSpeed * startAngle;
								int tweenId = LeanTween.rotate(base.gameObject, desiredRotation.eulerAngles, startTime).id;
								yield return new WaitUntil(() => !LeanTween.isTweening(tweenId));
							}
						}
					}
					if (animator != null)
					{
						int desiredAnimationIdx = (!run) ? 0 : 1;
						if (!IsAnimation("Walking", desiredAnimationIdx))
						{
							SetAnimation("Walking", desiredAnimationIdx);
							// Waits for layer 0 to leave any transition, so navigation starts with
							// the walk state settled.
							yield return new WaitUntil(() => (!animator.IsInTransition(0)));
						}
					}
					float movementSpeed = (!run) ? actorSettings.movementWalkSpeed : actorSettings.movementRunSpeed;
					// On arrival or failure, the callback queues a stop job (idle animation and
					// position report) and reports the id with the navigation result.
					navigationController.NavigateTo(targetWorldPos, movementSpeed, priorityDelta, delegate(bool result)
					{
						QueueJob(StopMovementJob());
						onMovementComplete(id, result);
					});
				}
				else
				{
					// Already within range: a stop job is queued when the controller is enabled,
					// and success is reported at once.
					if (navigationController != null && navigationController.enabled)
					{
						QueueJob(StopMovementJob());
					}
					if (onMovementComplete != null)
						onMovementComplete(id, true);
				}
			}
		}

		/// <summary>
		/// Stops navigation, sets passive or complete idle, and waits for the transition before
		/// publishing the position. The position is sent as room coordinates rounded from the local
		/// position.
		/// </summary>
		private IEnumerator StopMovementJob(bool idlePassive = false)
		{
			if (navMeshAgent != null && navigationController != null)
			{
				navigationController.StopMovement(false);
			}
			if (animator != null)
			{
				SetAnimation(idlePassive ? "IdlePassive" : "IdleComplete");
				yield return new WaitUntil(() => (!animator.IsInTransition(0)));
			}
			if (onCharacterActorPositionUpdated != null)
			{
				RoomCoordinates coords = roomConductor.coordsMapper.ConvertPositionToRoomCoordinatesRounded(base.transform.localPosition);
				float rotationY = base.transform.localRotation.eulerAngles.y;
				onCharacterActorPositionUpdated(id, coords, rotationY);
			}
		}

		/// <summary>
		/// Plays the Social category with animationId as the selector. With a router and loopCount
		/// of 0 or more, it waits for completion events, returns to idle and then calls onComplete.
		/// With a negative loopCount or no router, the job ends after the first transition, the
		/// emote keeps playing, and onComplete is not called.
		/// </summary>
		private IEnumerator PlayEmoteAnimationJob(AnimationSocial animationId, int loopCount, Action onComplete)
		{
			if (animator != null)
			{
				SetAnimation("Social", (int)animationId);
				yield return new WaitUntil(() => (!animator.IsInTransition(0)));
				if (animationCompleteRouter != null && loopCount >= 0)
				{
					bool finished = false;
					UnityAction<int> onAnimationComplete = null;
					// With loopCount 0 the first completion event ends the wait. Otherwise it
					// waits for an event carrying a loop of at least loopCount; for example, with
					// 3, events carrying 1 and 2 are ignored.
					animationCompleteRouter.animationCompleteEvent.AddListener(onAnimationComplete = delegate(int currentLoop)
					{
						if (loopCount == 0 || currentLoop >= loopCount)
							finished = true;
					});
					yield return new WaitUntil(() => finished);
					// The listener is removed once done, so repeated emotes do not stack handlers
					// on the router.
					animationCompleteRouter.animationCompleteEvent.RemoveListener(onAnimationComplete);
					SetAnimation("IdleComplete");
					yield return new WaitUntil(() => (!animator.IsInTransition(0)));
					if (onComplete != null)
						onComplete();
				}
			}
			else if (onComplete != null)
			{
				onComplete();
			}
		}

		private void OnNavigationUpdated()
		{
		}

		/// <summary>
		/// Takes a cursor only when none is held, so selecting again does not borrow a second one.
		/// A null from the provider leaves the character without a cursor.
		/// </summary>
		private void ShowSelectionCursor()
		{
			if (assignedCursor == null)
			{
				GameObject cursorObject = ((ICharacterActorSharedDataProvider)sharedDataProvider).GetCursorObject(cursorType);
				if (cursorObject != null)
				{
					cursorObject.transform.SetParent(base.transform, false);
					cursorObject.SetActive(true);
					assignedCursor = cursorObject;
				}
			}
		}

		/// <summary>
		/// RememberParent, when present, puts the cursor back under its earlier parent before it is
		/// deactivated and released.
		/// </summary>
		private void HideSelectionCursor()
		{
			if (assignedCursor != null)
			{
				RememberParent rememberParent = assignedCursor.GetComponent<RememberParent>();
				if (rememberParent != null)
					rememberParent.ResetParent(false);
				assignedCursor.SetActive(false);
				assignedCursor = null;
			}
		}

		/// <summary>
		/// Ignores height and turns only around the vertical axis. A positive speed queues a timed
		/// turn job behind the other jobs, and a zero or negative speed snaps the rotation
		/// immediately.
		/// </summary>
		private void DoLookAt(Vector3 worldLookAtPosition, float rotationSpeed, Action onComplete = null)
		{
			Vector3 direction = worldLookAtPosition - base.transform.position;
			direction.y = 0f;
			// A target straight above or below gives a zero horizontal direction. No rotation
			// happens then, and onComplete runs at once, as it does when no turn is queued.
			if (direction != Vector3.zero)
			{
				direction.Normalize();
				Quaternion targetRotation = Quaternion.LookRotation(direction);
				if (rotationSpeed > 0f)
				{
					float angle = Quaternion.Angle(targetRotation, base.transform.rotation);
					if (angle > 0f)
					{
						// Duration is angle divided by speed. For example, 45 degrees at 90
						// degrees per second gives 0.5 s. An angle of exactly 0 queues nothing.
						float time = 1f / rotationSpeed * angle;
						QueueJob(LookAtJob(time, targetRotation.eulerAngles, onComplete));
					}
					else if (onComplete != null)
						onComplete();
				}
				else
				{
					base.transform.rotation = targetRotation;
					if (onComplete != null)
						onComplete();
				}
			}
			else if (onComplete != null)
				onComplete();
		}

		/// <summary>
		/// For each variation i (mood or body type), it takes mesh meshIdx from partSets[i] and
		/// builds a part. The variation equal to activeVariationIdx starts active and the rest
		/// start inactive. If meshIdx is out of range for any set, it logs an error and returns
		/// null for the whole list. A null prefab leaves a null entry, and having no part sets also
		/// returns null.
		/// </summary>
		private static GameObject[] SetupCharacterBodyPartVariationsList(GameObject characterActorObject, CharacterSetupData csd, ref RuntimeCharacterSetupData rcsd, PersonAppearance appearance, PersonAppearance.BodyPart.PartType partType, MaterialPropertyBlock commonMaterialPropertyBlock, string[] variationNames, int activeVariationIdx)
		{
			RuntimeCharacterSetupData.RuntimeBodyPartData runtimeBodyPartData = rcsd.bodyParts[(int)partType];
			CharacterSetupData.BodyPart bodyPart = csd.bodyParts[(int)partType];
			PersonAppearance.BodyPart appearancePart = appearance.bodyParts[(int)partType];
			int variationsCount = runtimeBodyPartData.partSets.Length;
			if (variationsCount > 0)
			{
				GameObject[] variations = new GameObject[variationsCount];
				for (int i = 0; i < variationsCount; i++)
				{
					if (appearancePart.meshIdx < 0 || appearancePart.meshIdx >= runtimeBodyPartData.partSets[i].Length)
					{
						UnityEngine.Debug.LogError($"Mesh idx {appearancePart.meshIdx} is out of range (size: {runtimeBodyPartData.partSets[i].Length}).");
						return null;
					}
					GameObject partPrefab = runtimeBodyPartData.partSets[i][appearancePart.meshIdx];
					if (partPrefab != null)
					{
						Material material = null;
						// The material and cloth texture are used only when both textures and base
						// materials exist. Otherwise the part keeps its prefab material.
						if (runtimeBodyPartData.partTextures != null && runtimeBodyPartData.partTextures.Length > 0 && bodyPart.baseMaterials != null && bodyPart.baseMaterials.Length > 0)
						{
							commonMaterialPropertyBlock.Clear();
							// Base materials are indexed by race. The cloth texture is chosen by
							// clothesIdx and bound to the material parameter named in the setup.
							material = bodyPart.baseMaterials[(int)appearance.race];
							if (runtimeBodyPartData.partTextures != null && appearancePart.clothesIdx < runtimeBodyPartData.partTextures.Length)
							{
								Texture2D texture = runtimeBodyPartData.partTextures[appearancePart.clothesIdx];
								if (texture != null)
								{
									commonMaterialPropertyBlock.SetTexture(bodyPart.clothMaterialParameterName, texture);
								}
							}
						}
						GameObject part = SetupCharacterBodyPart(characterActorObject, partPrefab, material, commonMaterialPropertyBlock, partType.ToString() + variationNames[i], i == activeVariationIdx);
						variations[i] = part;
					}
				}
				return variations;
			}
			return null;
		}

		/// <summary>
		/// Repeats the material choice from SetupCharacterBodyPartVariationsList for one existing
		/// variation. It changes only a SkinnedMeshRenderer, and only when a base material was
		/// found.
		/// </summary>
		private void UpdateBodyPartVariation(GameObject variation, PersonAppearance.BodyPart.PartType bodyPartType)
		{
			RuntimeCharacterSetupData.RuntimeBodyPartData runtimeBodyPartData = runtimeCharacterSetupData.bodyParts[(int)bodyPartType];
			CharacterSetupData.BodyPart bodyPart = characterSetupData.bodyParts[(int)bodyPartType];
			PersonAppearance.BodyPart appearancePart = personInfo.appearance.bodyParts[(int)bodyPartType];
			Material material = null;
			if (runtimeBodyPartData.partTextures != null && runtimeBodyPartData.partTextures.Length > 0 && bodyPart.baseMaterials != null && bodyPart.baseMaterials.Length > 0)
			{
				commonMaterialPropertyBlock.Clear();
				material = bodyPart.baseMaterials[(int)personInfo.appearance.race];
				if (runtimeBodyPartData.partTextures != null && appearancePart.clothesIdx < runtimeBodyPartData.partTextures.Length)
				{
					Texture2D texture = runtimeBodyPartData.partTextures[appearancePart.clothesIdx];
					if (texture != null)
					{
						commonMaterialPropertyBlock.SetTexture(bodyPart.clothMaterialParameterName, texture);
					}
				}
			}
			if (material != null)
			{
				SkinnedMeshRenderer skinnedMeshRenderer = variation.GetComponent<SkinnedMeshRenderer>();
				if (skinnedMeshRenderer != null)
				{
					skinnedMeshRenderer.sharedMaterial = material;
					skinnedMeshRenderer.SetPropertyBlock(commonMaterialPropertyBlock);
				}
			}
		}

		/// <summary>
		/// Builds a new object that shares the prefab's mesh reference through a fresh
		/// SkinnedMeshRenderer. It gets the given material, or the prefab's material when that is
		/// null, plus the prefab's local bounds and the property block. The new object is named
		/// after the prefab.
		/// </summary>
		private static GameObject SetupCharacterBodyPart(GameObject characterActorObject, GameObject partPrefab, Material material, MaterialPropertyBlock customMaterialPropertyBlock, string partName, bool active)
		{
			if (characterActorObject != null && partPrefab != null)
			{
				GameObject part = new GameObject();
				if (part != null)
				{
					part.name = partPrefab.name;
					part.transform.localPosition = Vector3.zero;
					SkinnedMeshRenderer prefabRenderer = partPrefab.GetComponent<SkinnedMeshRenderer>();
					if (prefabRenderer != null)
					{
						Mesh sharedMesh = prefabRenderer.sharedMesh;
						SkinnedMeshRenderer skinnedMeshRenderer = part.AddComponent<SkinnedMeshRenderer>();
						skinnedMeshRenderer.sharedMesh = sharedMesh;
						skinnedMeshRenderer.sharedMaterial = ((!(material != null)) ? prefabRenderer.sharedMaterial : material);
						// Copies the prefab's bounds, so visibility culling uses the same box as
						// the prefab.
						skinnedMeshRenderer.localBounds = prefabRenderer.localBounds;
						if (customMaterialPropertyBlock != null)
							skinnedMeshRenderer.SetPropertyBlock(customMaterialPropertyBlock);
						part.SetActive(active);
						// The part keeps its local zero under the actor. The active flag is set
						// before parenting.
						part.transform.SetParent(characterActorObject.transform, false);
						return part;
					}
					// A prefab without a SkinnedMeshRenderer yields no part. The empty object is
					// destroyed and null is returned.
					UnityEngine.Object.Destroy(part);
				}
			}
			return null;
		}
	}
}
