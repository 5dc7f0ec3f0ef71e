/*
 * Quest scope for the lane: it holds the current quests together with the lane state, its timer
 * and a flag restored from persistent data.
 */
using Data;
using Logic.Quests;
using Core.Timer;


namespace Logic.Facades
{
  public class LaneQuestLogic : QuestScope<SingleSportLaneQuest, SportLaneQuestData>
  {
    /// <summary>
    /// Состояние (кол-во квестов) дорожки квестов
    /// </summary>
    public float questsCount { get { return quests.Count; } }

    public LaneQuestState state;
    /// <summary>
    /// Null when the loaded timer had no seconds left.
    /// </summary>
    public TimerFloat currentStateTimer;

    internal bool isLastProgressAccumulationFailed = false;
  }
}
