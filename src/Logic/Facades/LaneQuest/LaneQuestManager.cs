/*
 * Runs a state machine that moves lane quests through Tutorial, WaitForNewQuests and
 * ProgressAccumulation, with one state object kept for each. When a state raises onStateCompleted,
 * the manager releases it and starts the next one, passing along the old state's persistent data.
 * Completion of the cooldown state can be held back until canAutoFinishCooldown returns true or
 * FinishCooldownStateIfCan is called. RestoreData jumps straight to the state named in the saved
 * data.
 */
using System;
using System.Collections.Generic;
using Core.Timer;
using Logic.Core;
using Logic.Quests;
using UnityEngine;
using UnityEngine.Events;

namespace Logic.Facades.LaneQuest
{
    public class LaneQuestManager
    {
        public class LaneQuestPersistentData
        {
            /// <summary>
            /// The JSON key is fixed by the attribute, so renaming the field does not break
            /// existing saves.
            /// </summary>
            [Newtonsoft.Json.JsonProperty(PropertyName = "fisrtEnter")]
            public bool firstEnter = true;

            // активные квесты
            public SportLaneQuestData[] questDatas;

            // активные задания (по одному на квест)
            public Data.SportObjectiveData[][] objectiveDatas;

            /// <summary>
            /// Состояние квеста
            /// </summary>
            public LaneQuestState questState;

            /// <summary>
            /// Time left in the current state; the collect-progress state sets it and reads it.
            /// </summary>
            public TimerFloat questStateTimer;

            /// <summary>
            /// Флаг проваленного аккумулирования прогресса
            /// </summary>
            public bool isLastProgressAccumulationFailed;
        }

        public readonly UnityEvent onQuestsUpdated = new SimpleEvent();


        /// <summary>
        /// The default returns false, so unless this is replaced, finishing the cooldown always
        /// waits for FinishCooldownStateIfCan.
        /// </summary>
        public Func<bool> canAutoFinishCooldown = () => false;

        /// <summary>
        /// Set when the cooldown finished but the switch was put off; FinishCooldownStateIfCan
        /// reads it and clears it.
        /// </summary>
        bool readyToFinishCooldownState = false;

        private readonly Dictionary<LaneQuestState, LaneQuestManagerState> states =
                                                               new Dictionary<LaneQuestState, LaneQuestManagerState>();


        public LaneQuestManager(IGameCore gameCore)
        {
            LaneQuestManagerState state;

            state = new LaneQuestManagerTutorialState(gameCore);
            states.Add(LaneQuestState.Tutorial, state);

            state = new LaneQuestManagerCooldownState(gameCore);
            states.Add(LaneQuestState.WaitForNewQuests, state);

            state = new LaneQuestManagerCollectProgressState(gameCore);
            states.Add(LaneQuestState.ProgressAccumulation, state);

            foreach (var pair in states)
            {
                if (pair.Value is LaneQuestManagerCooldownState)
                {
                    // Cooldown completion switches state at once only when allowed. Otherwise it
                    // marks the switch as pending. Either way it notifies listeners.
                    pair.Value.onStateCompleted.AddListener(()=> {
                        // если можно прям сейчас, то ок, иначе отложим до закрытия окна
                        if (canAutoFinishCooldown != null && canAutoFinishCooldown.Invoke())
                            SwitchQuestState();
                        else
                            readyToFinishCooldownState = true;

                        onQuestsUpdated.Invoke();
                    });
                }
                else
                {
                    pair.Value.onStateCompleted.AddListener(SwitchQuestState);
                }

                // Passes every state's quest update on through the single onQuestsUpdated event.
                pair.Value.onQuestLogicUpdated.AddListener(onQuestsUpdated.Invoke);
            }

            // currentState already holds Tutorial from its initializer, so this first switch
            // releases the tutorial state before starting it with null data.
            SwitchQuestState(LaneQuestState.Tutorial, null);
        }

        public bool isCurrentQuestTutorial => currentState == LaneQuestState.Tutorial;

        private LaneQuestState currentState = LaneQuestState.Tutorial;
        /// <summary>
        /// Reads the active state's data, so its value changes whenever the state switches.
        /// </summary>
        private LaneQuestPersistentData persistentData => states[currentState].persistentData;
        

        public LaneQuestLogic GetCurrentLaneQuest()
        {
            return states[currentState].laneQuestLogic;
        }

        public void FinishCooldownStateIfCan()
        {
            // Checks and clears the pending flag under a lock on this instance, so two callers
            // cannot both start the switch.
            lock (this)
            {
                if (currentState != LaneQuestState.WaitForNewQuests) return;
                if (!readyToFinishCooldownState) return;

                readyToFinishCooldownState = false;
                SwitchQuestState();
            }
        }

        private void SwitchQuestState()
        {
            // Tutorial and ProgressAccumulation both lead to WaitForNewQuests, and
            // WaitForNewQuests leads to ProgressAccumulation. This makes the tutorial run once,
            // followed by a loop of cooldown and accumulation.
            var next = (currentState == LaneQuestState.Tutorial || currentState == LaneQuestState.ProgressAccumulation)
                       ? LaneQuestState.WaitForNewQuests 
                       : LaneQuestState.ProgressAccumulation;

            var prev_state = states[currentState];
            SwitchQuestState(next, prev_state.persistentData);
        }

        private void SwitchQuestState(LaneQuestState next, LaneQuestPersistentData data)
        {
            Debug.LogFormat("LaneQuests state machine: release {0} state and start {1} state.", currentState, next);
            // The old state is released before the new one starts, so its coroutines and handlers
            // stop before the data is handed over.
            states[currentState].Release();
            currentState = next;
            states[currentState].Start(data);
        }

        public void RestoreData(LaneQuestPersistentData laneQuestPersistentData)
        {
            Debug.Log("Lane quest data restored");
            // The saved questState chooses the state, so the data must not be null.
            SwitchQuestState(laneQuestPersistentData.questState, laneQuestPersistentData);
        }


        public LaneQuestPersistentData GetPersistentData()
        {
            return persistentData;
        }

        public void PushTimer(TimeSpan timeSpan)
        {
            var state = states[currentState];
            // Only the active state is fast-forwarded; 90 minutes, for example, becomes 5400
            // seconds.
            state.FastForwardTimer((float) timeSpan.TotalSeconds);
        }

        public void StartTutorialQuest()
        {
            // Restarts the tutorial with no data, whatever state is current.
            SwitchQuestState(LaneQuestState.Tutorial, null);
        }
    }
}
