// Stand-in for UnityEngine.Animator (Unity engine), for building and running off-engine.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    // Runs an animation controller. Off-engine there is no state machine: the animator keeps the parameters
    // it is given (by name hash) and is never in a transition.
    public class Animator : Behaviour
    {
        RuntimeAnimatorController m_Controller;
        float m_Speed = 1f;
        AnimatorCullingMode m_CullingMode = AnimatorCullingMode.AlwaysAnimate;
        readonly Dictionary<int, int> integers = new Dictionary<int, int>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public AnimatorCullingMode cullingMode
        {
            get { return m_CullingMode; }
            set { m_CullingMode = value; }
        }

        public bool isInitialized
        {
            get { return true; }
        }

        // FNV-1a over the UTF-8 bytes: the same string always gives the same id.
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                hash = (hash ^ b) * 16777619;
            }
            return unchecked((int)hash);
        }

        public void SetInteger(int id, int value)
        {
            integers[id] = value;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            int value;
            return integers.TryGetValue(id, out value) ? value : 0;
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            bools[id] = value;
        }

        // A trigger is a bool that stays set until reset (no state machine consumes it off-engine).
        public void SetTrigger(string name)
        {
            SetBool(name, true);
        }

        // There are no states to enter off-engine.
        public void Play(string stateName)
        {
        }

        // There are no bindings to rebuild off-engine; the parameters are kept.
        public void Rebind()
        {
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }
    }
}
