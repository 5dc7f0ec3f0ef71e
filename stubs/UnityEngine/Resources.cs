// Stand-in for UnityEngine.Resources (Unity engine): text files under the output's Resources/ folder, objects the start
// registered under a path, and blank placeholder art for anything else that is asked for by type.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        internal static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void Register(string path, Object asset)
        {
            registered[path] = asset;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            Object asset;
            if (registered.TryGetValue(path, out asset))
            {
                var go = asset as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(type))
                {
                    return go.GetComponent(type);
                }
                return type.IsInstanceOfType(asset) ? asset : null;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                var text = LoadText(path);
                if (text != null || type == typeof(TextAsset))
                {
                    return text;
                }
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)
                || type.IsAbstract || type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            // A repeated type and path give back the same placeholder object, so changes made to
            // it show in later loads. Unity returns null for an asset that does not exist.
            var key = type.FullName + ":" + path;
            if (!placeholders.TryGetValue(key, out asset))
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileName(path);
                placeholders[key] = asset;
            }
            return asset;
        }

        static TextAsset LoadText(string path)
        {
            var dir = Path.GetDirectoryName(Path.Combine(root, path));
            var file = Path.GetFileName(path);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            // Any extension matches, and when several files share the name, the first one the
            // directory listing gives is read. Unity only imports its known text extensions as
            // TextAssets.
            foreach (var candidate in Directory.GetFiles(dir, file + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(candidate) == file)
                {
                    var asset = new TextAsset { content = File.ReadAllBytes(candidate) };
                    asset.name = file;
                    return asset;
                }
            }
            return null;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { path = path, type = type };
            EngineHost.QueueOperation(request, () =>
            {
                request.loaded = Load(path, type);
                request.MarkDone();
                return true;
            });
            return request;
        }
    }
}
