// Stand-in for UnityEngine.Events.UnityEventBase (Unity engine), for building and running off-engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    // The listener list shared by every UnityEvent arity. Only runtime listeners exist off-engine.
    [Serializable]
    public class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> listeners = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                listeners.Add(call);
            }
        }

        // Removes every registration of the same target and method.
        protected void RemoveCall(Delegate call)
        {
            listeners.RemoveAll(d => d.Equals(call));
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        // A copy, so a listener added or removed during Invoke does not change that Invoke.
        protected Delegate[] GetCalls()
        {
            return listeners.ToArray();
        }
    }
}
