/*
 * Keeps the overhead icons above assistant actors in step with each assistant's state. It also
 * passes assistant data from LogicAssistants to other presentation code through
 * IAssistantsInteractionProvider. Overheads refresh when an assistant finishes loading and
 * whenever the static AssistantChangeStateEvent fires. The state decides between a fixed state
 * icon, the current quest objective's icon, or removal. Clicking an overhead asks the logic to
 * select that assistant, and deselecting an assistant in the Work state calls StartWork on it.
 */
using System;
using Bridge;
using Core;
using Data;
using Data.Person;
using Data.Person.Info;
using Logic.Characters;
using Logic.Facades;
using Logic.Quests;
using Presentation.Base;
using Presentation.Helpers;
using Presentation.Providers;
using UnityEngine;
using UnityEngine.Events;
using View.Actors;
using View.UI;
using View.UI.OverheadUI;
using View.UI.OverheadUI.Components;
using View.UI.OverheadUI.Data;

namespace Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Assistants")]
    [BindBridgeInterface(typeof(LogicAssistants))]
    public class PresentationAssistants : BasePresentationFacade, IAssistantsInteractionProvider
    {
        /// <summary>
        /// Prefab used to build every overhead icon that SetPersonOverhead creates.
        /// </summary>
        public SingleActionIcon characterOverheadSingleActionIconPrefab;

        private ICharacterActorSharedDataProvider characterActorProvider;
        private LogicAssistants logic;

        [BindBridgeSubscribe]
        private void Subscribe(LogicAssistants logic)
        {
            this.logic = logic;
            // Assistants restored after loading get their overhead at once, without waiting for a
            // state change event.
            logic.onAssistantPostLoad += a => UpdateAssistantOverhead(a.data as PersonAssistantData);
        }

        void Awake()
        {
            characterActorProvider = GetComponent<ICharacterActorSharedDataProvider>();
            // Subscribes to a static event; OnDestroy removes the handler, otherwise the static
            // event would keep calling into a destroyed component.
            global::Core.EventSystem.StaticEvent<AssistantChangeStateEvent.Delegate, PersonAssistantData>.Event +=
                UpdateAssistantOverhead;


            characterInteractionProvider.onCharacterSelected += OnCharacterSelected;
            characterInteractionProvider.onCharacterDeselected += OnCharacterDeselected;
        }

        public void OnDestroy()
        {
            global::Core.EventSystem.StaticEvent<AssistantChangeStateEvent.Delegate, PersonAssistantData>.Event -=
                UpdateAssistantOverhead;

            characterInteractionProvider.onCharacterSelected -= OnCharacterSelected;
            characterInteractionProvider.onCharacterDeselected -= OnCharacterDeselected;
        }

        private void OnCharacterDeselected(int id)
        {
            var assistantData = logic.GetAssistantData(id);
            // Only an assistant whose data exists and is in the Work state gets StartWork; any
            // other id or state is ignored.
            if (assistantData != null && assistantData.assistantState == AssistantState.Work)
            {
                var assistant = logic.GetAssistant(id);
                if (assistant != null)
                {
                    assistant.StartWork();
                }
            }
        }

        private void OnCharacterSelected(int id, IPersonInfo personInfo)
        {
        }

        private void UpdateAssistantOverhead(PersonAssistantData personAssistantData)
        {
            // Idle, WorkoutSentenced and WorkMax map to fixed icon states, and WorkoutIdle shows
            // the assistant's current quest objective. Every other state clears the overhead.
            switch (personAssistantData.assistantState)
            {
                case AssistantState.Idle:
                    SetPersonOverhead(personAssistantData.id,
                        OverheadUIDataCharacter.State.Idle);
                    break;

                case AssistantState.WorkoutIdle:
                    SetPersonOverhead(personAssistantData.id, logic.GetAssistantQuest(personAssistantData.id));
                    break;

                case AssistantState.WorkoutSentenced:
                    SetPersonOverhead(personAssistantData.id,
                        OverheadUIDataCharacter.State.TrainerLevelup);
                    break;

                case AssistantState.WorkMax:
                    SetPersonOverhead(personAssistantData.id,
                        OverheadUIDataCharacter.State.TrainerWorkMax);
                    break;

                default:
                    RemovePersonOverhead(personAssistantData.id);
                    break;
            }
        }

        /// <summary>
        /// These public getters pass straight through to LogicAssistants.
        /// </summary>
        public PersonAssistantData GetAssistantData(int assistantId)
        {
            return logic.GetAssistantData(assistantId);
        }

        public int[] GetAssistantClients(int assistantId)
        {
            return logic.GetAssistentClients(assistantId);
        }

        public int GetCollectedCoinsReward(int assistantId)
        {
            return logic.GetCollectedCoinsReward(assistantId);
        }

        public PersonAssistantClient GetAssistantClient(int clientId)
        {
            return logic.GetAssistantClient(clientId);
        }

        public PersonAssistant GetAssistantForClient(int id)
        {
            return logic.GetAssistentForClient(id);
        }

        private void SetPersonOverhead(int actorId, OverheadUIDataCharacter.State iconState)
        {
            var overheadUiDataCharacter = new OverheadUIDataCharacter
            {
                state = iconState
            };

            SetPersonOverhead(actorId, overheadUiDataCharacter);
        }

        /// <summary>
        /// Shows the current objective's exercise icon and tier as a Desire overhead. With no
        /// current objective, nothing changes, so any earlier overhead stays.
        /// </summary>
        private void SetPersonOverhead(int actorId, VisitorQuestLogic quest)
        {
            var objective = quest.currentObjective;
            if (objective == null) return;
            var overheadUiDataCharacter = new OverheadUIDataCharacter
            {
                state = OverheadUIDataCharacter.State.Desire,
                actionIcon = objective.exercise.icon,
                level = objective.exercise.tier
            };

            SetPersonOverhead(actorId, overheadUiDataCharacter);
        }

        /// <summary>
        /// Does nothing unless the actor is a CharacterAssistantActor. Each call builds a fresh
        /// icon holder from the prefab, applies the data, hands it to the actor, and then attaches
        /// a single click listener bound to this actor id.
        /// </summary>
        private void SetPersonOverhead(int actorId, OverheadUIDataCharacter overheadUiData)
        {
            var assistantActor = characterActorProvider.GetActor(actorId) as CharacterAssistantActor;
            if (assistantActor == null)
                return;

            var iconInstance =
                new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadSingleActionIconPrefab);
            overheadUiData.ApplyData(iconInstance.instance);
            iconInstance.instance.onClick.RemoveAllListeners();
            iconInstance.icon.frontIcon = true;
            assistantActor.SetOverheadUIIcon(iconInstance, true);

            iconInstance.instance.onClick.AddListener(() => OnAssistantOverheadClick(actorId));
        }

        private void OnAssistantOverheadClick(int actorId)
        {
            logic.SelectAssistant(actorId);
        }

        /// <summary>
        /// Actors that cannot be found are skipped.
        /// </summary>
        private void RemovePersonOverhead(int actorId)
        {
            var characterActor = characterActorProvider.GetActor(actorId);
            if (characterActor != null)
            {
                characterActor.RemoveOverheadUIIcon();
            }
        }

        /// <summary>
        /// Plays the victory emote once, cancelling any current exercise, and calls onFinish when
        /// the emote completes. If no actor exists for the id, onFinish is never called.
        /// </summary>
        public void PlayClientVictoryEmotion(int id, Action onFinish)
        {
            var characterActor = characterActorProvider.GetActor(id);
            if (characterActor != null)
                characterActor.QueuePlayEmoteAnimation(AnimationSocial.Victory,
                    repeats: 1,
                    cancelExercise: true,
                    completeCallback: onFinish);
        }
    }
}
