using Core.EventSystem;
using Logic.Quests;

namespace Logic.QuestsEvents
{
    /// <summary>
    /// Stops the per-frame UpdateTime calls asked for with SubscribeTimeUpdate.
    /// </summary>
    public class UnSubscribeTimeUpdate : StaticEvent<UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>
    {
        public delegate void Delegate(IBaseQuestLogicTime quest);
    }
}
