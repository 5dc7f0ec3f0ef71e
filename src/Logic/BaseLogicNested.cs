using Logic.Facades;
using Logic.Core;

namespace Logic
{
    /// <summary>
    /// Base logic service that represent top interface of all managers and features.
    /// </summary>
    public class BaseLogicNested
    {
        /// <summary>
        /// Unlike the facade, the core is injected once through the constructor and never looked
        /// up.
        /// </summary>
        IGameCore _gameCore;
        protected IGameCore gameCore { get { return _gameCore; } }

        /// <summary>
        /// These accessors assume a non-null core was passed in; a null core fails on first access.
        /// </summary>
        public Player.IPlayerProfileManager playerProfile { get { return gameCore.playerProfile; } }

        public LogicSportsmen sportsmen { get { return gameCore.sportsmen; } }
        public bool isAnyTutorialRunning { get { return gameCore.quests.tutorial.isRunning; } }

        public BaseLogicNested(IGameCore gameCore)
        {
            _gameCore = gameCore;
        }
    }
}
