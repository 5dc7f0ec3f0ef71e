/*
 * Relays a call to OnBackpackOpenedEvent into backPackOpenedEvent, so its listeners learn the
 * backpack has opened.
 */
using UnityEngine;
using UnityEngine.Events;
using Logic.Quests;

namespace View.UI.Quests
{
    public class DailyQuestBackpackAnimationListener : MonoBehaviour
    {
        public UnityEvent backPackOpenedEvent = new Logic.Quests.SimpleEvent();

        public void OnBackpackOpenedEvent()
        {
            backPackOpenedEvent.Invoke();
        }
    }
}
