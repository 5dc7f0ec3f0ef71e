using Data;
using Data.Person;
using UnityEngine;

namespace Logic.Facades
{
    /// <summary>
    /// A lane quest as its window shows it: each objective counts the sportsmen of that type
    /// the club has now against the number asked for; the agent's bubble text and whether the
    /// buy-complete button can be used are set by the presenter.
    /// </summary>
    public class SportLaneQuestInfoViewData : BaseSportQuestInfoViewData<SportLaneQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData>
    {
        public bool isBuyButtonInteractable = true;
        public bool isCooldown;
        public string bubbleText = string.Empty;

        /// <summary>
        /// Sportsmen that are free for the quest: idle, entering or done with an exercise.
        /// </summary>
        public static readonly PersonState[] availableStates = { PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete };

        public SportLaneQuestInfoViewData(SingleSportLaneQuest quest, LogicSportsmen sportsmanManager, LaneQuestLogic laneQuest)
            : base(quest, sportsmanManager)
        {
            isCooldown = laneQuest != null && laneQuest.state == LaneQuestState.WaitForNewQuests;
            if (quest == null)
                return;

            isObjectivesCountShowing = !isQuestClaimed && !isCooldown;

            for (int i = 0; i < objectives.Length; i++)
            {
                var objective = quest.objectives[i];
                int available = sportsmanManager != null ? sportsmanManager.GetSportsmanCount(objective.sportsmanType, null, availableStates) : 0;
                objectives[i].countText = string.Format("{0}/{1}", Mathf.Min(available, objective.iterationsGoal), objective.iterationsGoal);
            }
        }
    }
}
