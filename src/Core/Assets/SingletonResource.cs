using UnityEngine;

namespace Core.Assets
{
    /// <summary>
    /// The one asset of type T, loaded from Resources under the type's name (e.g. "GUICollections")
    /// on first use and kept.
    /// </summary>
    public static class SingletonResource<T> where T : Object
    {
        static T loaded;

        public static T instance
        {
            get
            {
                if (loaded == null)
                {
                    loaded = Resources.Load<T>(typeof(T).Name);
                    if (loaded == null)
                    {
                        Debug.LogErrorFormat("SingletonResource: no '{0}' resource of type {1}.", typeof(T).Name, typeof(T).FullName);
                    }
                }
                return loaded;
            }
        }
    }
}
