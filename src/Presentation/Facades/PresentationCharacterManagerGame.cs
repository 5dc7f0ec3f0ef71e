/*
 * Game-mode presentation for club characters. It turns bridge events from the character logic into
 * actor selection visuals, overhead icons and HUD updates, and passes player input back to the
 * logic as requests: clicks on characters, the floor, overhead icons and HUD panels. Awake creates
 * hidden cursor instances, wires the HUD panels and hooks the base-class selection and exercise
 * events. Start and OnDestroy add and remove the window and debug hooks. UpdateOverheadUI picks an
 * actor's icon from its person state, quest stage and assistant state. Actors reported ready to
 * skip wait in a list that a coroutine polls, and EndExerciseRequest takes them off it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.EventSystem;
using Data;
using Data.Person;
using Data.Person.Info;
using Data.Quests;
using Data.Room;
using InspectorHelpers;
using Logic.Characters;
using Logic.Quests;
using UnityEngine;
using UnityEngine.EventSystems;
using View.Actors;
using View.Rooms;
using View.UI;
using View.UI.HUD.Skip;
using View.UI.OverheadUI;
using View.UI.OverheadUI.Components;
using View.UI.OverheadUI.Data;

namespace Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Character Manager Game")]
    public class PresentationCharacterManagerGame : PresentationCharacterManagerBase
    {
        /// <summary>
        /// The slot index must follow the numeric order of CharacterCursorType, because
        /// GetCursorInstance casts the enum value to an int and uses it as the array index.
        /// </summary>
        [Header("Selection cursor settings")]
        [ReorderableList(LabelsEnumType = typeof(CharacterCursorType))]
        public GameObject[] cursorPrefabs;

        /// <summary>
        /// A single shared instance is created from this prefab. OnFloorPointerClick moves it into
        /// the moving actor's room after each accepted move request.
        /// </summary>
        public GameObject moveDestinationCursorPrefab;

        /// <summary>
        /// Has the same length as cursorPrefabs. A slot stays null wherever its prefab was left
        /// empty.
        /// </summary>
        GameObject[] instancedCursors;
        GameObject moveDestinationCursorInstance;

        [Header("Characters setup settings")]
        [Tooltip("Time (in seconds) after which to hide 'Angry' Overhead UI icons after refusing exercise.")] public float exerciseRefusedAngryIconDisplayTime = 2.0f;
        /// <summary>
        /// Used twice: as the fading icon's autoHideDelay, and as the delay before the base-class
        /// refresh task runs for that character.
        /// </summary>
        public float exerciseStartHappyIconDisplayTime = 2.0f;
        /// <summary>
        /// Seconds between passes of ReadyToSkipProcessingJob. A value of zero or less makes it
        /// poll every frame.
        /// </summary>
        public float readyToSkipSwitchingLagTime = 4.0f;

        /// <summary>
        /// Actors in the club room that reported they can skip, kept in arrival order. Only index 0
        /// is ever given the timer icon. EndExerciseRequest removes an actor when its exercise
        /// ends.
        /// </summary>
        private readonly List<ICharacterActor> readyToSkipPersons = new List<ICharacterActor>(); 

        protected override void Awake()
        {
            base.Awake();

            // Each cursor is created once and parented under this manager with worldPositionStays
            // false, so it keeps its prefab-local transform. It stays inactive until a caller
            // takes it through GetCursorObject.
            if (cursorPrefabs != null)
            {
                instancedCursors = new GameObject[cursorPrefabs.Length];

                for (int i = 0; i < cursorPrefabs.Length; i++)
                {
                    if (cursorPrefabs[i] != null)
                    {
                        instancedCursors[i] = Instantiate(cursorPrefabs[i]);
                        instancedCursors[i].transform.SetParent(this.transform, false);
                        instancedCursors[i].SetActive(false);
                    }
                }
            }

            // Kept hidden here and shown only after a successful move request.
            if (moveDestinationCursorPrefab != null)
            {
                moveDestinationCursorInstance = Instantiate(moveDestinationCursorPrefab);
                moveDestinationCursorInstance.transform.SetParent(this.transform, false);
                moveDestinationCursorInstance.SetActive(false);
            }

            if (clubInteractionProvider != null)
            {
                clubInteractionProvider.onFloorPointerClick += OnFloorPointerClick;
            }

            // The visitor and sportsman panels get this manager, and the assistant panels also get
            // the assistants provider.
            var visitorPanel = gui.hud.visitorPanel;

            visitorPanel.Init(this);
            gui.hud.sportsmanPanel.Init(this);

            // Both handlers act on whichever character the logic has selected, not on an id from
            // the panel.
            visitorPanel.OnKickRequest += OnVisitorPanelKickSelectedVisitor;
            visitorPanel.OnClaimRequest += OnVisitorPanelClaimVisitorQuest;

            gui.hud.assistantPanel.Init(this, assistantsInteractionProvider);
            gui.hud.assistantClientPanel.Init(this, assistantsInteractionProvider);

            // HUD reactions are attached to the base-class events, so they run for every selection
            // and exercise change this manager raises.
            onCharacterSelected += OnCharacterSelected_HUDUpdate;
            onCharacterDeselected += OnCharacterDeselected_HUDUpdate;
            onStartExercise += OnStartExercise_HUDUpdate;
            onEndExercise += OnEndExercise_HUDUpdate;

            // Started as a coroutine on this component, so it lives and stops with this
            // MonoBehaviour.
            StartCoroutine(ReadyToSkipProcessingJob());
        }

        /// <summary>
        /// Endless polling loop. On each pass, when the queue is non-empty and no queued actor
        /// shows a visible overhead icon, the first queued actor gets the skip timer. The timer is
        /// itself a visible icon, so later passes hold off until it disappears or is replaced.
        /// Because the actor stays queued, it can get the timer again. Example with a lag of 4 and
        /// actors A then B queued: every 4 seconds A is offered the timer whenever neither shows an
        /// icon, and B is offered it only after EndExerciseRequest removes A.
        /// </summary>
        private IEnumerator ReadyToSkipProcessingJob()
        {
            while (true)
            {
                // The Any() check is needed because All() returns true on an empty list, and
                // indexing [0] would then throw.
                if (readyToSkipPersons.Any() && readyToSkipPersons.All(i => i.overheadUIIcon == null || !i.overheadUIIcon.visible))
                {
                    SetReadyToSkipOverhead(readyToSkipPersons[0]);
                }

                if (readyToSkipSwitchingLagTime > 0)
                {
                    yield return new WaitForSeconds(readyToSkipSwitchingLagTime);
                }
                else
                {
                    yield return null;
                }
            }
        }

        protected override void Start()
        {
            base.Start();

            gui.windows.OnWindowOpened_Callback += OnWindowOpened;
            if (logic.sportsmen != null)    // A friend's club (demo mode) has no sportsmen.
            {
                gui.dbgView.btnAddSportsman.onClick.AddListener(logic.sportsmen.Debug_CreateSportsman);
            }
        }

        protected override void OnDestroy()
        {
            // Base cleanup runs first, then the handlers this class attached are detached.
            base.OnDestroy();

            // Mirrors the subscriptions made in Awake and Start.
            onCharacterSelected -= OnCharacterSelected_HUDUpdate;
            onCharacterDeselected -= OnCharacterDeselected_HUDUpdate;
            onStartExercise -= OnStartExercise_HUDUpdate;

            if (clubInteractionProvider != null)
            {
                clubInteractionProvider.onFloorPointerClick -= OnFloorPointerClick;
            }

            // Each part of the gui chain is null-checked, because the HUD may already be gone when
            // this component is destroyed.
            if (gui != null && gui.hud != null && gui.hud.visitorPanel != null)
            {
                var visitorPanel = gui.hud.visitorPanel;

                visitorPanel.OnKickRequest -= OnVisitorPanelKickSelectedVisitor;
                visitorPanel.OnClaimRequest -= OnVisitorPanelClaimVisitorQuest;
            }

            if (gui != null)
            {
                gui.windows.OnWindowOpened_Callback -= OnWindowOpened;
            }
        }

        /// <summary>
        /// Returns the shared hidden instance built in Awake, not a new object. It is null when the
        /// type is out of range or its prefab slot was empty.
        /// </summary>
        public override GameObject GetCursorObject(CharacterCursorType type)
        {
            return GetCursorInstance(type);
        }

        /// <summary>
        /// Kick, claim, select and deselect only pass the id to the logic. With no logic they do
        /// nothing, and SelectCharacter then returns false.
        /// </summary>
        public override void KickVisitor(int id)
        {
            if (logic != null)
                logic.KickVisitorRequest(id);
        }

        public override void ClaimVisitorQuest(int id)
        {
            if (logic != null)
                logic.ClaimVisitorQuestRequest(id);
        }

        public override bool SelectCharacter(int id)
        {
            if (logic != null)
            {
                return logic.SelectCharacterRequest(id);
            }
            return false;
        }

        public override void DeselectCharacter(int id)
        {
            if (logic != null)
            {
                logic.DeselectCharacterIfSelectedRequest(id);
            }
        }

        /// <summary>
        /// Selection visuals follow this logic event, not the click itself. Selecting highlights
        /// the actor, raises the base selected event and focuses the camera. Deselecting also
        /// releases the portrait object. The icon is rebuilt either way, because several icon
        /// branches set frontIcon by comparing the actor with logic.selectedCharacterId. Ids with
        /// no actor are ignored.
        /// </summary>
        [Bridge.BindBridgeEvent("CharacterSelectionEvent")]
        void OnCharacterSelectionEvent(int id, bool selected)
        {
            ICharacterActor character;

            if (actors.TryGetValue(id, out character))
            {
                if (selected)
                {
                    character.SetSelection(true);
                    SendCharacterSelectedEvent(id, character.personInfo);
                    cameraController.FocusCameraOnActor(character);
                }
                else
                {
                    character.SetSelection(false);
                    SendCharacterDeselectedEvent(id);
                    character.ReleasePortraitObject();
                }

                UpdateOverheadUI(character);
            }
        }

        /// <summary>
        /// Shows a temporary angry icon that fades upward. Its click listeners are cleared, so
        /// tapping it does nothing, and it is in front only for the selected character. The actor
        /// also stops moving and queues the refuse emote. The base delayed refresh task then runs
        /// after the same display time.
        /// </summary>
        [Bridge.BindBridgeEvent("CharacterRefusedExerciseEvent")]
        void OnCharacterRefusedExerciseEvent(int id, int equipmentId, int exerciseId)
        {
            ICharacterActor character;

            if (actors.TryGetValue(id, out character))
            {
                var iconHolder = new OverheadIconInstanceHolder<AnimatedActionIcon>(characterOverheadFadingIconPrefab);
                var data = new OverheadUIDataCharacter();

                iconHolder.icon.autoHideDelay = exerciseRefusedAngryIconDisplayTime;

                data.state = OverheadUIDataCharacter.State.Angry;
                data.ApplyData(iconHolder.instance);

                iconHolder.instance.onClick.RemoveAllListeners();
                iconHolder.icon.frontIcon = id == logic.selectedCharacterId;
                iconHolder.instance.animationType = AnimatedActionIcon.AnimationType.VerticalFading;

                character.SetOverheadUIIcon(iconHolder);
                character.StopMovement();
                character.QueuePlayEmoteAnimation(AnimationSocial.Refuse);

                StartCoroutine(UpdateOverheadUIAfterDelayTask(id, exerciseRefusedAngryIconDisplayTime));
            }
        }

        [Bridge.BindBridgeEvent("CharacterReadyToSkipExerciseEvent")]
        void OnCharacterReadyToSkipExerciseEvent(int id, int equipmentId, int exerciseId)
        {
            // Players at level 1 or lower never queue skip prompts.
            if (playerProfileInteractionProvider.level <= 1) return;

            ICharacterActor character;

            if (actors.TryGetValue(id, out character))
            {
                // A character is queued only when its room name matches the name of the club
                // room's setup data. Characters in other rooms are ignored. No icon is shown here;
                // ReadyToSkipProcessingJob shows it later.
                if (character.personInfo.roomName == clubInteractionProvider.GetRoomOfType(RoomType.Club).roomConductor.roomSetupDataInfo.name)
                {
                    readyToSkipPersons.Add(character);

                    Debug.LogFormat("Add actor {0} to ready to skip list", character.personInfo.name);
                }
            }
        }

        [Bridge.BindBridgeEvent("CharacterStartPendingExerciseEvent")]
        void OnCharacterStartPendingExerciseEvent(int id, int equipmentId, int exerciseId)
        {
            ICharacterActor character;

            // Assistant clients get no happy icon when an exercise starts; every other known actor
            // does.
            if (actors.TryGetValue(id, out character) &&
                !logic.IsAssistantClient(character.id))
            {
                // Same fading-icon setup as the refuse event, but with the happy state and
                // exerciseStartHappyIconDisplayTime.
                var iconHolder = new OverheadIconInstanceHolder<AnimatedActionIcon>(characterOverheadFadingIconPrefab);
                var data = new OverheadUIDataCharacter();

                iconHolder.icon.autoHideDelay = exerciseStartHappyIconDisplayTime;

                data.state = OverheadUIDataCharacter.State.Happy;
                data.ApplyData(iconHolder.instance);

                iconHolder.instance.animationType = AnimatedActionIcon.AnimationType.VerticalFading;
                iconHolder.instance.onClick.RemoveAllListeners();
                iconHolder.icon.frontIcon = id == logic.selectedCharacterId;

                character.SetOverheadUIIcon(iconHolder);

                StartCoroutine(UpdateOverheadUIAfterDelayTask(id, exerciseStartHappyIconDisplayTime));
            }
        }

        [Bridge.BindBridgeEvent("CharacterCancelPendingExerciseEvent")]
        void OnCharacterCancelPendingExerciseEvent(int id, int equipmentId)
        {
            // Rebuilds the icon from the character's current state, which drops any icon tied to
            // the cancelled exercise.
            UpdateOverheadUI(id);
        }

        protected override void OnCharacterClick(int actorId, PointerEventData eventData)
        {
            // Character clicks are ignored while a pop-up window is the current window. Otherwise
            // the request goes to the logic, and the highlight follows through
            // CharacterSelectionEvent.
            if (gui.windows.GetCurrentType() == WindowTypes.PopUp) return;

            if (logic != null)
                logic.SelectCharacterRequest(actorId);
        }

        /// <summary>
        /// Rebuilds the overhead icon from the person state. Entering, Leaving and Sentenced clear
        /// it. WorkoutPending and Workout leave the current icon, such as a happy or skip-timer
        /// icon, in place. Any other value throws ArgumentOutOfRangeException, so a new PersonState
        /// value needs a case here.
        /// </summary>
        protected override void UpdateOverheadUI(ICharacterActor actor)
        {
            IPersonInfo person = actor.personInfo;

            var actorId = actor.id;
            switch (person.state)
            {
                case PersonState.Entering:
                    actor.RemoveOverheadUIIcon();
                    break;

                case PersonState.Idle:
                {
                    // The previous icon is removed before a new one is chosen. An idle character
                    // with no quest, who is not an assistant in one of the three handled states,
                    // therefore ends up with no icon.
                    var iconHolder = new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadIconPrefab);
                    var data = new OverheadUIDataCharacter();

                    // A null stage means the logic has no quest for this actor. Only then is the
                    // assistant path tried.
                    QuestStage? questStageCheck = logic.GetQuestStage(actor.id);
                    actor.RemoveOverheadUIIcon();

                    if (questStageCheck != null)
                    {
                        switch (questStageCheck.Value)
                        {
                            // A new quest shows a question mark at level 0.
                            case QuestStage.New:
                                data.state = OverheadUIDataCharacter.State.Question;
                                data.level = 0;
                                break;
                            case QuestStage.Completed:
                                    // Shows BecameSportsmen only when the quest is found and its
                                    // reward type is BecameSportsmen. A missing quest or any other
                                    // reward shows Gold.
                                    VisitorQuestLogic quest = questsInteractionProvider.GetVisitorQuest(actorId);
                                    if (quest != null && quest.reward.rewardType == QuestRewardType.BecameSportsmen)
                                        data.state = OverheadUIDataCharacter.State.BecameSportsmen;
                                    else
                                        data.state = OverheadUIDataCharacter.State.Gold;
                                break;
                            case QuestStage.InProgress:
                                // With no current objective, the icon is Gold at level 0. An
                                // exercise objective shows that exercise's icon and tier. Any
                                // objective type other than Exercise or Stats shows Angry.
                                VisitorQuestObjectiveData visitorQuestCurrentObjective = logic.GetVisitorQuestCurrentObjectiveData(actor.id);
                                if (visitorQuestCurrentObjective == null)
                                {
                                    data.state = OverheadUIDataCharacter.State.Gold;
                                    data.level = 0;
                                }
                                else if (visitorQuestCurrentObjective.type == VisitorQuestType.Exercise)
                                {
                                    data.state = OverheadUIDataCharacter.State.Desire;
                                    data.actionIcon = visitorQuestCurrentObjective.exercise.icon;
                                    data.level = visitorQuestCurrentObjective.exercise.tier;
                                }
                                else if (visitorQuestCurrentObjective.type == VisitorQuestType.Stats)
                                {
                                    // An exerciseType outside the four handled values leaves state
                                    // at whatever the new data object started with.
                                    switch (visitorQuestCurrentObjective.exerciseType)
                                    {
                                        case ExerciseType.Arms:
                                            data.state = OverheadUIDataCharacter.State.Arms;
                                            break;
                                        case ExerciseType.Cardio:
                                            data.state = OverheadUIDataCharacter.State.Cardio;
                                            break;
                                        case ExerciseType.Legs:
                                            data.state = OverheadUIDataCharacter.State.Legs;
                                            break;
                                        case ExerciseType.Torso:
                                            data.state = OverheadUIDataCharacter.State.Torso;
                                            break;
                                    }
                                    // Shows how many iterations are still needed. For example, a
                                    // goal of 10 with 7 done shows 3.
                                    data.statRemaining = visitorQuestCurrentObjective.iterationsGoal - visitorQuestCurrentObjective.iterationsDone;
                                    data.level = 0;
                                }
                                else
                                {
                                    data.state = OverheadUIDataCharacter.State.Angry;
                                }
                                break;
                        }
                        data.ApplyData(iconHolder.instance);

                        iconHolder.instance.onClick.RemoveAllListeners();
                        // The lambda captures the local actorId, so the click targets this actor
                        // even after the loop variable or selection changes. A click selects the
                        // actor and may claim its quest.
                        iconHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                        
                        iconHolder.icon.frontIcon = actorId == logic.selectedCharacterId;
                        
                        actor.SetOverheadUIIcon(iconHolder);
                    }
                    else
                    {
                        // Assistant icons are always drawn in front, whether or not the assistant
                        // is selected.
                        if (person is IPersonAssistantInfo)
                        {
                            var assistantState = ((IPersonAssistantInfo)person).GetAssistantState();
                            if (assistantState == AssistantState.Idle)
                            {
                                var dataAssistant = new OverheadUIDataCharacter
                                {
                                    state = OverheadUIDataCharacter.State.Idle,
                                };
                                dataAssistant.ApplyData(iconHolder.instance);

                                iconHolder.instance.onClick.RemoveAllListeners();
                                iconHolder.icon.frontIcon = true;

                                actor.SetOverheadUIIcon(iconHolder);

                                iconHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                            }
                            else if (assistantState == AssistantState.WorkoutIdle)
                            {
                                // The objective is looked up by the assistant's own id, and its
                                // exercise icon and tier drive the Desire icon.
                                var currObjective = logic.GetVisitorQuestCurrentObjectiveData(actorId);
                                // As in the ExerciseComplete branch, with no current objective the
                                // WorkoutIdle assistant keeps no icon, since it was cleared above.
                                if (currObjective != null)
                                {
                                    var dataAssistant = new OverheadUIDataCharacter
                                    {
                                        state = OverheadUIDataCharacter.State.Desire,
                                        actionIcon = currObjective.exercise.icon,
                                        level = currObjective.exercise.tier
                                    };
                                    dataAssistant.ApplyData(iconHolder.instance);

                                    iconHolder.instance.onClick.RemoveAllListeners();
                                    iconHolder.icon.frontIcon = true;

                                    actor.SetOverheadUIIcon(iconHolder);

                                    iconHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                                }
                            }
                            else if (assistantState == AssistantState.WorkoutSentenced)
                            {
                                // WorkoutSentenced shows the trainer level-up icon. Assistant
                                // states other than the three handled here get no icon.
                                var dataAssistant = new OverheadUIDataCharacter
                                {
                                    state = OverheadUIDataCharacter.State.TrainerLevelup,
                                };
                                dataAssistant.ApplyData(iconHolder.instance);

                                iconHolder.instance.onClick.RemoveAllListeners();
                                iconHolder.icon.frontIcon = true;

                                actor.SetOverheadUIIcon(iconHolder);

                                iconHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                            }
                        }
                    }
                }
                    break;

                case PersonState.Leaving:
                    actor.RemoveOverheadUIIcon();
                    break;

                // The person is matched in this order: visitor, then sportsman, then assistant. A
                // visitor with a quest shows Gold or BecameSportsmen when the quest is completed,
                // and Complete otherwise. A visitor without a quest keeps no icon. A sportsman
                // always shows Complete.
                case PersonState.ExerciseComplete:
                {
                    actor.RemoveOverheadUIIcon();
                    if (person is IPersonVisitorInfo)
                    {
                        QuestStage? questStageCheck = logic.GetQuestStage(actor.id);
                        if (questStageCheck != null)
                        {
                            var iconHolder = new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadIconPrefab);
                            var data = new OverheadUIDataCharacter();

                            if (questStageCheck.Value == QuestStage.Completed)
                            {
                                var quest = questsInteractionProvider.GetVisitorQuest(actorId);
                                if (quest != null && quest.reward.rewardType == QuestRewardType.BecameSportsmen)
                                    data.state = OverheadUIDataCharacter.State.BecameSportsmen;
                                else
                                    data.state = OverheadUIDataCharacter.State.Gold;
                            }
                            else
                                data.state = OverheadUIDataCharacter.State.Complete;

                            data.ApplyData(iconHolder.instance);

                            iconHolder.instance.onClick.RemoveAllListeners();
                            iconHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                            iconHolder.icon.frontIcon = actorId == logic.selectedCharacterId;

                            actor.SetOverheadUIIcon(iconHolder);
                        }
                    }
                    else if (person is IPersonSportsmanInfo)
                    {
                        var iconHolder = new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadIconPrefab);
                        var data = new OverheadUIDataCharacter();

                        data.state = OverheadUIDataCharacter.State.Complete;
                        data.ApplyData(iconHolder.instance);

                        iconHolder.instance.onClick.RemoveAllListeners();
                        iconHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                        iconHolder.icon.frontIcon = actorId == logic.selectedCharacterId;

                        actor.SetOverheadUIIcon(iconHolder);
                    }
                    else if (person is IPersonAssistantInfo)
                    {
                        // Assistants get the same three icons as in the Idle branch. Each icon
                        // here is built only when it is actually set on the actor.
                        var assistantState = ((IPersonAssistantInfo)person).GetAssistantState();
                        if (assistantState == AssistantState.Idle)
                        {
                            var data = new OverheadUIDataCharacter
                            {
                                state = OverheadUIDataCharacter.State.Idle,
                            };
                            var iconHolder = new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadIconPrefab);
                            data.ApplyData(iconHolder.instance);

                            iconHolder.instance.onClick.RemoveAllListeners();
                            iconHolder.icon.frontIcon = true;

                            actor.SetOverheadUIIcon(iconHolder);

                            iconHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                        }
                        else if (assistantState == AssistantState.WorkoutIdle)
                        {
                            var currObjective = logic.GetVisitorQuestCurrentObjectiveData(actorId);
                            if (currObjective != null)
                            {
                                var data = new OverheadUIDataCharacter
                                {
                                    state = OverheadUIDataCharacter.State.Desire,
                                    actionIcon = currObjective.exercise.icon,
                                    level = currObjective.exercise.tier
                                };
                                var iconHolder = new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadIconPrefab);
                                data.ApplyData(iconHolder.instance);

                                iconHolder.instance.onClick.RemoveAllListeners();
                                iconHolder.icon.frontIcon = true;

                                actor.SetOverheadUIIcon(iconHolder);

                                iconHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                            }
                        }
                        else if (assistantState == AssistantState.WorkoutSentenced)
                        {
                            var data = new OverheadUIDataCharacter
                            {
                                state = OverheadUIDataCharacter.State.TrainerLevelup,
                            };
                            var iconHolder = new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadIconPrefab);
                            data.ApplyData(iconHolder.instance);

                            iconHolder.instance.onClick.RemoveAllListeners();
                            iconHolder.icon.frontIcon = true;

                            actor.SetOverheadUIIcon(iconHolder);

                            iconHolder.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
                        }
                    }
                }
                    break;

                case PersonState.WorkoutPending:
                    break;

                case PersonState.Workout:
                    break;

                case PersonState.Sentenced:
                    actor.RemoveOverheadUIIcon();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override void EndExerciseRequest(int id, int equipmentId, Exercise exercise, bool skipped)
        {
            // Base handling runs first. Then the actor is dropped from the ready-to-skip queue, so
            // the coroutine stops offering it a skip.
            base.EndExerciseRequest(id, equipmentId, exercise, skipped);

            ICharacterActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                if (readyToSkipPersons.Contains(actor))
                {
                    readyToSkipPersons.Remove(actor);
                }
            }
        }

        /// <summary>
        /// Shows a jumping timer icon that is always in front. Clicking it sends a skip request for
        /// the captured id. No autoHideDelay is set here. The static event passes the person info
        /// to listeners of CharacterShowReadyToSkipOverhead.
        /// </summary>
        void SetReadyToSkipOverhead(ICharacterActor actor)
        {
            var id = actor.id;
            var iconHolder = new OverheadIconInstanceHolder<AnimatedActionIcon>(characterOverheadFadingIconPrefab);
            var data = new OverheadUIDataCharacter
            {
                state = OverheadUIDataCharacter.State.Timer,
            };
            data.ApplyData(iconHolder.instance);

            iconHolder.instance.animationType = AnimatedActionIcon.AnimationType.JumpingTimer;
            iconHolder.instance.onClick.RemoveAllListeners();
            iconHolder.instance.onClick.AddListener(() => logic.SkipExerciseRequest(id));

            iconHolder.icon.frontIcon = true;

            actor.SetOverheadUIIcon(iconHolder);

            StaticEvent<CharacterShowReadyToSkipOverhead.Delegate, IPersonInfo>.Send(actor.personInfo);
        }

        void OnWindowOpened(bool isModal, bool hideOverheadUI)
        {
            // Opening a modal window, or one that hides overhead UI, asks the logic to deselect,
            // passing PersonData.InvalidId rather than a particular id.
            if (isModal || hideOverheadUI)
                logic.DeselectCharacterIfSelectedRequest(PersonData.InvalidId);
        }

        void OnFloorPointerClick(PointerEventData eventData, string roomName)
        {
            // Floor clicks work only when no pop-up is current, the active room has a conductor
            // and the logic has a selection.
            if (gui.windows.GetCurrentType() == WindowTypes.PopUp) return;

            IRoomView roomView = clubInteractionProvider.activeRoom;

            if (roomView.roomConductor != null && logic != null && logic.hasSelection)
            {
                ICharacterActor actor;
                if (actors.TryGetValue(logic.selectedCharacterId, out actor))
                {
                    // The hit point is taken into the active room's frame on the XZ plane. For
                    // example, a room object at (10, 0, 5) and a hit at (12.4, 0, 7.1) give a
                    // local point of (2.4, 2.1). The coordinate mapper then rounds it to room
                    // coordinates for the move request.
                    Vector3 targetLocation3d = eventData.pointerPressRaycast.worldPosition;
                    Vector2 roomLocation = new Vector2(roomView.roomObject.transform.position.x, roomView.roomObject.transform.position.z);
                    Vector2 targetLocation = new Vector2(targetLocation3d.x, targetLocation3d.z);

                    Vector2 locationInsideRoom = targetLocation - roomLocation;

                    if (logic.MoveCharacterRequest(logic.selectedCharacterId, roomView.roomConductor.coordsMapper.ConvertPositionToRoomCoordinatesRounded(locationInsideRoom)))
                    {
                        // Only an accepted move shows the cursor. It is moved under the actor's
                        // room object at the unrounded local point with Y set to 0. Turning it off
                        // and on re-runs OnEnable on its components, so a repeated move restarts
                        // anything that starts on enable, even while the cursor is already
                        // visible.
                        if (moveDestinationCursorInstance != null)
                        {
                            var localPos = new Vector3(locationInsideRoom.x, 0, locationInsideRoom.y);
                            moveDestinationCursorInstance.SetActive(false);
                            moveDestinationCursorInstance.transform.SetParent(actor.roomConductor.roomObject.transform, false);
                            moveDestinationCursorInstance.transform.localPosition = localPos;
                            moveDestinationCursorInstance.SetActive(true);
                        }
                    }
                }
            }
        }

        void OnOverheadUIClickHappyExercise(int actorId)
        {
        }

        /// <summary>
        /// A visitor whose completed quest makes them a sportsman cannot be claimed while the
        /// sportsmen roster is full. Instead a dialog opens: confirm shows the option to expand the
        /// member limit, and cancel starts kicking the visitor. In every other case the actor is
        /// selected first, then a claim is requested for it.
        /// </summary>
        void OnOverheadUIClickSelectCharacter(int actorId)
        {
            var quest = questsInteractionProvider.GetVisitorQuest(actorId);
            if (quest != null && quest.completed && quest.reward.rewardType == QuestRewardType.BecameSportsmen)
            {
                if (!logic.sportsmen.CanAdd())
                {
                    gui.confirmWnd.OnCantAddSportsmen();

                    gui.confirmWnd.OnConfirm = logic.sportsmen.ShowExpandMembersLimit;
                    // Cancel leads to a second confirmation dialog rather than kicking the visitor
                    // at once.
                    gui.confirmWnd.OnCancel = () => { OnKickVisitorById(actorId); };
                    return;
                }
            }
            logic.SelectCharacterRequest(actorId);
            logic.ClaimVisitorQuestRequest(actorId);
        }

        void OnOverheadUIClickSkipExercise(int actorId)
        {
            logic.SkipExerciseRequest(actorId);
        }

        GameObject GetCursorInstance(CharacterCursorType type)
        {
            // The enum value is used directly as the index; for example, a type whose value is 2
            // returns instancedCursors[2]. Negative or too-large values return null.
            int id = (int)type;
            if (id >= 0 && id < instancedCursors.Length)
            {
                return instancedCursors[id];
            }
            return null;
        }

        void OnKickVisitorById(int id)
        {
            // This relies on logic.selectedCharacterId showing the new selection by the time the
            // kick handler reads it.
            logic.SelectCharacterRequest(id);
            OnVisitorPanelKickSelectedVisitor();
        }

        void OnVisitorPanelKickSelectedVisitor()
        {
            // The selected id is captured when the dialog opens, so changing the selection while
            // it is open does not change which visitor is kicked. If nothing was selected,
            // confirming does nothing.
            int selectedCharId = logic.selectedCharacterId;
            gui.confirmWnd.OnCustom(Loc.Get("confirmSkipVisitorHeader"), Loc.Get("confirmSkipVisitorMessage"), null, true);
            gui.confirmWnd.OnConfirm = () =>
            {
                if (selectedCharId != PersonData.InvalidId)
                    logic.KickVisitorRequest(selectedCharId);
            };
        }

        void OnVisitorPanelClaimVisitorQuest()
        {
            // Claims for the currently selected character; with no selection nothing happens.
            if (logic.selectedCharacterId != PersonData.InvalidId)
                logic.ClaimVisitorQuestRequest(logic.selectedCharacterId);
        }

        public override void WarnSportRoomFull()
        {
            // Uses the same roster-full dialog as the overhead click path, but sets only a confirm
            // action.
            gui.confirmWnd.OnCantAddSportsmen();
            gui.confirmWnd.OnConfirm = logic.sportsmen.ShowExpandMembersLimit;
        }

        void OnCharacterSelected_HUDUpdate(int id, IPersonInfo personInfo)
        {
            // The exercise selector is active only for an idle character and hidden for any other
            // state.
            if (personInfo.state == PersonState.Idle)
            {
                gui.hud.exerciseSelectorPanel.SetActiveMode(true);
            }
            else
            {
                gui.hud.exerciseSelectorPanel.Hide();
            }

            if (personInfo.state == PersonState.Workout)
            {
                // Shown only for a character in Workout. The panel gets the exercise end time, the
                // skip cost function, the skip action for this id, and a condition that becomes
                // true once the selection moves away from this id.
                gui.hud.skipPanel.Display(personInfo.exerciseEndTime, DynamicPrice.GetSkipCost, () => OnOverheadUIClickSkipExercise(id), () => logic.selectedCharacterId != id);
            }
        }

        void OnCharacterDeselected_HUDUpdate(int id)
        {
            // Any deselection turns off the exercise selector's active mode, whichever id was
            // deselected.
            gui.hud.exerciseSelectorPanel.SetActiveMode(false);
        }

        void OnStartExercise_HUDUpdate(int id, int equipmentId, int exerciseAnimation, float speed)
        {
            // Exercise starts for characters that are not selected leave the HUD unchanged.
            if (id == logic.selectedCharacterId)
            {
                gui.hud.exerciseSelectorPanel.Hide();
            }
        }

        void OnEndExercise_HUDUpdate(int id, int equipmentId, Exercise exercise, bool skipped)
        {
            if (id == logic.selectedCharacterId)
            {
                // The skip panel closes only when the selected character's exercise ended by a
                // skip. An exercise that ends normally leaves the panel as it is.
                if (skipped)
                {
                    gui.hud.skipPanel.Hide();
                }
            }
        }
    }
}
