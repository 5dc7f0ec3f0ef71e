using Core.Timer;
using Data;

namespace Logic.Facades
{
    /// <summary>
    /// A time quest as its window shows it: objectives with their progress, rewards, and, once the
    /// quest is claimed, the timer until the next quest.
    /// </summary>
    public class SportTimeQuestInfoViewData : BaseSportQuestInfoViewData<SportTimeQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData>
    {
        public bool isQuestCompleted;
        public TimerFloat newQuestTimer;

        public bool isWaitingForNewQuest
        {
            get { return newQuestTimer != null && newQuestTimer.secondsToFinish > 0f; }
        }

        public SportTimeQuestInfoViewData(SingleSportTimeQuest quest, LogicSportsmen sportsmanManager)
            : base(quest, sportsmanManager)
        {
            if (quest == null)
                return;

            isQuestCompleted = quest.completed;
            newQuestTimer = quest.newQuestTimer;
            isObjectivesCountShowing = !isQuestClaimed;
        }
    }
}
