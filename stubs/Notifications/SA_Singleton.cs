// Stand-in for SA_Singleton<T> (Stan's Assets plugin base class), for building and running off-engine.
using UnityEngine;

/// <summary>
/// A component of which one lives for the whole run: created on first use on its own GameObject,
/// kept across scene loads, and created again if it was destroyed.
/// </summary>
public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T current;

    public static T Instance
    {
        get
        {
            if (current == null)
            {
                GameObject holder = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(holder);
                current = holder.AddComponent<T>();
            }
            return current;
        }
    }

    public static T instance
    {
        get { return Instance; }
    }
}
