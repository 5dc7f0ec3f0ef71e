// Stand-in for UnityEngine.Object (Unity engine), for building and running the game off-engine.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int lastInstanceId;

        [NonSerialized] int instanceId = ++lastInstanceId;
        [NonSerialized] internal bool isDestroyed;
        [NonSerialized] string objectName = "";

        public virtual string name
        {
            // A destroyed object still gives its name in this stub; Unity throws
            // MissingReferenceException when the name of a destroyed object is read or set.
            get { return objectName; }
            set { objectName = value; }
        }

        public override string ToString()
        {
            // This stub prints the short type name, as in "Cube (GameObject)"; Unity prints the
            // full name, as in "Cube (UnityEngine.GameObject)".
            return name + " (" + GetType().Name + ")";
        }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (ReferenceEquals(other, null) || o != null)
            {
                return this == o;
            }
            // A destroyed object still equals itself (Unity compares instance ids), so lists can drop it.
            return ReferenceEquals(this, o);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.isDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        internal Object ShallowCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy.instanceId = ++lastInstanceId;
            return copy;
        }

        public static Object Instantiate(Object original)
        {
            return EngineHost.Instantiate(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return EngineHost.Instantiate(original, null, false, position, rotation);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return EngineHost.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineHost.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)EngineHost.Instantiate(original, parent, false, null, null);
        }

        public static void Destroy(Object obj)
        {
            EngineHost.Destroy(obj, false);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineHost.Destroy(obj, true);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineHost.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            EngineHost.DontDestroyOnLoad(target);
        }
    }
}
