/*
 * Runs the accumulation period of lane quests. Start either resumes saved data already in this
 * state, or starts a fresh period that lasts one day for each entry in objectiveDatas. The state
 * succeeds when every quest is claimed, which generates the sequence reward, or fails when its
 * timer runs out, which sets the failure flag. Both outcomes raise onStateCompleted. Release stops
 * the timer coroutine and unhooks the claim handler.
 */
using System;
using System.Linq;
using Core.Timer;
using Data;
using Logic.Core;
using Logic.Quests;
using UnityEngine;

namespace Logic.Facades.LaneQuest
{
    public class LaneQuestManagerCollectProgressState : LaneQuestManagerState
    {
        public LaneQuestManagerCollectProgressState(IGameCore gameCore) : base(gameCore)
        {
        }

        /// <summary>
        /// FastForwardTimer reads this to decide whether running out of time also marks the period
        /// as failed.
        /// </summary>
        private bool isStateRestored = false;

        public override string debugStateName => "Collect progress";

        /// <summary>
        /// Turns a count of days into seconds; for example, 3 gives 3 × 86400 = 259200.
        /// </summary>
        static readonly Func<int, float> CollectingTimeGetter = (int a) => a * 60 * 60 * 24;

        public override void Start(LaneQuestManager.LaneQuestPersistentData oldData)
        {
            // пробуем восстановить состояние если квест был активен
            if (oldData.questState == LaneQuestState.ProgressAccumulation)
            {
                // A resumed period keeps its saved timer and does not reset the sequence reward.
                isStateRestored = true;

                persistentData = oldData;
                LoadQuestFromPersistent();

                laneQuestLogic.onQuestClaimed += OnQuestClaim;
                StartCoroutine(StateTimer());
            }
            // иначе стартуем с начала
            else
            {
                isStateRestored = false;

                persistentData = oldData;
                // The outer length of objectiveDatas counts the days, so two entries give 172800
                // seconds.
                var timeForQuestAccumulation = CollectingTimeGetter.Invoke(persistentData.objectiveDatas.Length);
                persistentData.questStateTimer = new TimerFloat(timeForQuestAccumulation);
                persistentData.questState = LaneQuestState.ProgressAccumulation;

                LoadQuestFromPersistent();

                laneQuestLogic.onQuestClaimed += OnQuestClaim;
                StartCoroutine(StateTimer());
                // Only a fresh period resets the sequence reward and calls base.Start.
                gameCore.sportLaneQuest.ResetSequenceReward();
                // уведомляем что квесты загружены и стартовали
                base.Start(oldData);
            }
        }

        void OnQuestClaim(BaseQuestLogic<SportLaneQuestData> quest)
        {
            var quests = laneQuestLogic.GetQuestList();

            // The state completes as a success only on the claim that leaves no unclaimed quest.
            if (quests.All(q => q.claimed))
            {
                gameCore.sportLaneQuest.GenerateSequenceReward();
                persistentData.isLastProgressAccumulationFailed = false;
                onStateCompleted.Invoke();    
            }
        }

        System.Collections.IEnumerator StateTimer()
        {
            // Checks once per frame. A null timer ends the loop at once and counts as a failure.
            while (persistentData.questStateTimer != null && persistentData.questStateTimer.secondsToFinish > 0)
            {
                yield return null;
            }

            Debug.Log("LaneQuests: state progress accumulation failed by timer...");
            persistentData.isLastProgressAccumulationFailed = true;
            onStateCompleted.Invoke();    
        }

        public override void Release()
        {
            StopAllCoroutines();
            laneQuestLogic.onQuestClaimed -= OnQuestClaim;
        }

        public override void FastForwardTimer(float totalSeconds)
        {
            if (persistentData == null) return;
            if (persistentData.questStateTimer == null) return;
            persistentData.questStateTimer.FastForward(totalSeconds);

            // Any value of one second or less counts as expired. A fresh period then completes
            // without touching the failure flag, while a resumed period sets it to true first.
            if (persistentData.questStateTimer.secondsToFinish <= 1)
            {
                if (isStateRestored)
                {
                    Debug.Log("LaneQuests: state progress accumulation failed by timer...");
                    persistentData.isLastProgressAccumulationFailed = true;
                    onStateCompleted.Invoke();
                }
                else
                {
                    onStateCompleted.Invoke();
                }    
            }
        }

        protected override void LoadQuestFromPersistent()
        {
            base.LoadQuestFromPersistent();

            if (persistentData != null && persistentData.questDatas.Length > 0)
            {
                for (int i = 0; i < persistentData.questDatas.Length; i++)
                {
                    var questData = persistentData.questDatas[i];
                    // Quests saved with no type id get one from QuestTypeIds at the same index, so
                    // that list must be at least as long as questDatas.
                    if (questData.questTypeId == null || questData.questTypeId == string.Empty)
                    {
                        questData.questTypeId = QuestTypeIds[i];
                    }
                }
            }
        }
    }
}
