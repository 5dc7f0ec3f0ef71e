using Core.EventSystem;
using Logic.Quests;

namespace Logic.QuestsEvents
{
    /// <summary>
    /// Stops the per-frame UpdateTime calls asked for with SubsciribeTimeUpdate.
    /// </summary>
    public class UnSubsciribeTimeUpdate : StaticEvent<UnSubsciribeTimeUpdate.Delegate, IBaseQuestLogicTime>
    {
        public delegate void Delegate(IBaseQuestLogicTime quest);
    }
}
