using Core.EventSystem;
using Logic.Quests;

namespace Logic.QuestsEvents
{
    /// <summary>
    /// Asks for the quest's UpdateTime to be called every frame from now on.
    /// </summary>
    public class SubscribeTimeUpdate : StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>
    {
        public delegate void Delegate(IBaseQuestLogicTime quest);
    }
}
