// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine), for building and running the game off-engine.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// A scene is only a handle that SceneManager maps to a name; GetRootGameObjects never checks
    /// that the scene is loaded, unlike Unity, which throws for an unloaded scene.
    /// </summary>
    public struct Scene
    {
        internal readonly int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        public bool isLoaded
        {
            get { return SceneManager.NameOf(handle) != null; }
        }

        public GameObject[] GetRootGameObjects()
        {
            var h = handle;
            return EngineHost.LiveObjects().Where(g => g.sceneHandle == h && g.transform.parent == null).ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.handle == b.handle;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.handle != b.handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).handle == handle;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }
}
