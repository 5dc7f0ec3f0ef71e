using System;
using UnityEngine.Events;

namespace Logic.Quests
{
    /// <summary>
    /// A UnityEvent without arguments that code creates directly.
    /// </summary>
    [Serializable]
    public class SimpleEvent : UnityEvent
    {
    }
}
