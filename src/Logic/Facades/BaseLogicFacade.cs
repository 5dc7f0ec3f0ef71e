/*
 * Gives Unity components a shortcut to the game core and its main managers, found on the same
 * GameObject, plus a way to run an action after the current frame ends.
 */
using System;
using System.Collections;
using Logic;
using Logic.Core;
using UnityEngine;

namespace Logic.Facades
{
    /// <summary>
    /// Base logic service that represent top interface of all managers and features.
    /// </summary>
    public class BaseLogicFacade : MonoBehaviour
    {
        IGameCore _gameCore;

        protected IGameCore gameCore { get { return GetGameCore(); } }

        public Player.IPlayerProfileManager playerProfile { get { return gameCore.playerProfile; } }

        public LogicSportsmen sportsmen { get { return gameCore.sportsmen; } }
        public LogicAssistants assistants { get { return gameCore.assistants; } }
        public bool isAnyTutorialRunning { get { return gameCore.quests.tutorial.isRunning; } }

        /// <summary>
        /// Caches the first IGameCore that GetComponent finds. If none is found it returns null and
        /// searches again on the next access.
        /// </summary>
        IGameCore GetGameCore()
        {
            if (_gameCore != null)
                return _gameCore;

            _gameCore = GetComponent<IGameCore>();
            return _gameCore;
        }


        public void DelayedInvoke(Action action)
        {
            gameCore.StartCoroutine(DelayedInvokeCoroutine(action));
        }

        /// <summary>
        /// Waits for WaitForEndOfFrame, then runs the action once. The coroutine is started through
        /// gameCore.
        /// </summary>
        IEnumerator DelayedInvokeCoroutine(Action action)
        {
            yield return new WaitForEndOfFrame();
            action();
        }
    }
}
