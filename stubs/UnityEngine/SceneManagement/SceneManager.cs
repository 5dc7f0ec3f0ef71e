// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): scenes are built by the builders the start registers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes come from builder actions registered by name, and the loaded map ties each live
    /// handle to its scene name. A first read of the active handle with nothing active creates an
    /// "Untitled" scene. LoadScene builds the scene before it returns, unlike Unity, which finishes
    /// the load on the next frame.
    /// </summary>
    public static class SceneManager
    {
        internal const int dontDestroyOnLoadHandle = -1;

        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<int, string> loaded = new Dictionary<int, string>();
        static int lastHandle;
        static int activeHandle;

        internal static int activeSceneHandle
        {
            get
            {
                if (activeHandle == 0)
                {
                    activeHandle = CreateScene("Untitled").handle;
                }
                return activeHandle;
            }
        }

        internal static void Register(string sceneName, Action builder)
        {
            builders[sceneName] = builder;
        }

        internal static string NameOf(int handle)
        {
            if (handle == dontDestroyOnLoadHandle)
            {
                return "DontDestroyOnLoad";
            }
            string sceneName;
            return loaded.TryGetValue(handle, out sceneName) ? sceneName : null;
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            activeHandle = scene.handle;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(loaded.FirstOrDefault(p => p.Value == name).Key);
        }

        public static Scene CreateScene(string sceneName)
        {
            var handle = ++lastHandle;
            loaded[handle] = sceneName;
            return new Scene(handle);
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            EngineHost.SetScene(go, scene.handle);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Build(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            EngineHost.QueueOperation(operation, () =>
            {
                if (!operation.allowSceneActivation)
                {
                    operation.SetProgress(0.9f);
                    return false;
                }
                Build(sceneName, mode);
                operation.MarkDone();
                return true;
            });
            return operation;
        }

        static void Build(string sceneName, LoadSceneMode mode)
        {
            Action builder;
            if (!builders.TryGetValue(sceneName, out builder))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var handle in loaded.Keys.ToArray())
                {
                    UnloadScene(new Scene(handle));
                }
            }
            var scene = CreateScene(sceneName);
            if (mode == LoadSceneMode.Single || activeHandle == 0)
            {
                activeHandle = scene.handle;
            }
            EngineHost.BuildScene(scene.handle, builder);
        }

        public static bool UnloadScene(string sceneName)
        {
            var scene = GetSceneByName(sceneName);
            return scene.isLoaded && UnloadScene(scene);
        }

        public static bool UnloadScene(Scene scene)
        {
            if (!scene.isLoaded || scene.handle == dontDestroyOnLoadHandle)
            {
                return false;
            }
            foreach (var root in scene.GetRootGameObjects())
            {
                Object.DestroyImmediate(root);
            }
            loaded.Remove(scene.handle);
            if (activeHandle == scene.handle)
            {
                activeHandle = loaded.Count > 0 ? loaded.Keys.First() : 0;
            }
            return true;
        }
    }
}
