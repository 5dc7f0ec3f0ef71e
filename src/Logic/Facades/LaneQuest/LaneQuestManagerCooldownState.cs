using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Timer;
using Data;
using Data.Person;
using Logic.Core;
using Logic.Serialization;
using UnityEngine;

namespace Logic.Facades.LaneQuest
{
    /// <summary>
    /// The pause between two rounds of lane quests. The board keeps showing the round that ended
    /// while the cooldown runs; when it is over the next round is made (as many quests as
    /// laneQuestsCounts gives for the player's level, at most five) and the completion is
    /// reported, once.
    /// </summary>
    public class LaneQuestManagerCooldownState : LaneQuestManagerState
    {
        /// <summary>
        /// Seconds between two rounds.
        /// </summary>
        public static readonly float CooldownSeconds = 2f * 60f * 60f;

        bool isCompleted;

        public LaneQuestManagerCooldownState(IGameCore gameCore) : base(gameCore)
        {
        }

        public override string debugStateName => "Cooldown";

        public override void Start(LaneQuestManager.LaneQuestPersistentData oldData)
        {
            isCompleted = false;

            bool restored = oldData != null && oldData.questState == LaneQuestState.WaitForNewQuests;
            if (restored)
            {
                persistentData = oldData;
                if (persistentData.questStateTimer == null)
                    persistentData.questStateTimer = new TimerFloat(0f);
            }
            else
            {
                // A new cooldown: the round that ended stays on the board.
                persistentData = new LaneQuestManager.LaneQuestPersistentData()
                {
                    firstEnter = oldData == null || oldData.firstEnter,
                    questDatas = oldData != null ? oldData.questDatas : null,
                    objectiveDatas = oldData != null ? oldData.objectiveDatas : null,
                    isLastProgressAccumulationFailed = oldData != null && oldData.isLastProgressAccumulationFailed
                };
                persistentData.questState = LaneQuestState.WaitForNewQuests;
                persistentData.questStateTimer = new TimerFloat(CooldownSeconds);
            }

            if (persistentData.questDatas == null || persistentData.objectiveDatas == null || persistentData.objectiveDatas.Length != persistentData.questDatas.Length)
            {
                persistentData.questDatas = new SportLaneQuestData[0];
                persistentData.objectiveDatas = new SportObjectiveData[0][];
            }

            LoadQuestFromPersistent();

            if (!restored)
                base.Start(oldData);

            if (persistentData.questStateTimer.secondsToFinish <= 0f)
                Complete();
            else
                StartCoroutine(StateTimer());
        }

        public override void Release()
        {
            StopAllCoroutines();
        }

        public override void FastForwardTimer(float totalSeconds)
        {
            if (persistentData == null || persistentData.questStateTimer == null)
                return;

            persistentData.questStateTimer.FastForward(totalSeconds);
            if (persistentData.questStateTimer.secondsToFinish <= 1f)
                Complete();
        }

        IEnumerator StateTimer()
        {
            while (persistentData.questStateTimer.secondsToFinish > 0f)
                yield return null;

            Complete();
        }

        /// <summary>
        /// Makes the next round into the state's data, which the next state starts from, and
        /// reports the end of the cooldown; later calls do nothing. The board's quests are left as
        /// they are.
        /// </summary>
        void Complete()
        {
            if (isCompleted)
                return;

            isCompleted = true;
            StopAllCoroutines();

            List<SportObjectiveData>[] round = GenerateRoundObjectives();
            persistentData.questDatas = new SportLaneQuestData[round.Length];
            persistentData.objectiveDatas = new SportObjectiveData[round.Length][];
            for (int i = 0; i < round.Length; i++)
            {
                SportLaneQuestData questData = GenerateQuestDataFromObjectives(round[i]);
                questData.questTypeId = QuestTypeIds[i];
                persistentData.questDatas[i] = questData;
                persistentData.objectiveDatas[i] = round[i].ToArray();
            }
            persistentData.firstEnter = false;

            Debug.LogFormat("LaneQuests: cooldown over, {0} new quests.", round.Length);
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            onStateCompleted.Invoke();
        }

        /// <summary>
        /// The quest count for the level, capped by the quest names there are. Quest i asks for
        /// sportsmen of the first i + 1 trained kinds, one or two kinds, one to i + 2 of each.
        /// </summary>
        List<SportObjectiveData>[] GenerateRoundObjectives()
        {
            int level = gameCore.playerProfile.level;
            int count = 1;
            foreach (LaneQuestsCount row in DataTables.instance.laneQuestsCounts.OrderBy(r => r.startLevel))
            {
                if (row.startLevel <= level)
                    count = row.questsCount;
            }
            count = Mathf.Clamp(count, 1, QuestTypeIds.Length);

            SportsmanType[] kinds = DataTables.instance.sportExercises
                .Select(e => e.trainTo)
                .Where(t => DataTables.instance.sportsmen.ContainsKey(t))
                .Distinct()
                .OrderBy(t => t)
                .ToArray();
            if (kinds.Length == 0)
                kinds = new[] { SportsmanType.Sportsman_0 };

            var round = new List<SportObjectiveData>[count];
            for (int i = 0; i < count; i++)
            {
                int reach = Mathf.Min(i + 1, kinds.Length);
                int kindsCount = Mathf.Min(reach, Random.Range(1, 3));
                List<SportsmanType> picked = kinds.Take(reach).OrderBy(t => Random.value).Take(kindsCount).ToList();

                round[i] = picked
                    .Select(t => new SportObjectiveData() { sportsmanType = t, iterationsGoal = Random.Range(1, i + 3) })
                    .ToList();
            }
            return round;
        }
    }
}
