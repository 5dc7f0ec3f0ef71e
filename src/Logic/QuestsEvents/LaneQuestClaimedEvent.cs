using Core.EventSystem;
using Logic.Facades;

namespace Logic.QuestsEvents
{
    /// <summary>
    /// A lane quest was claimed: the lane and the index the quest had in it.
    /// </summary>
    public class LaneQuestClaimedEvent : StaticEvent<LaneQuestClaimedEvent.Delegate, LaneQuestLogic, int>
    {
        public delegate void Delegate(LaneQuestLogic laneQuest, int questIndex);
    }
}
