// Stand-in for UnityEngine.PlayerPrefs (Unity engine), for building and running off-engine.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    // Keys and values kept in "PlayerPrefs.json" under Application.persistentDataPath: read on
    // first use (and again once that folder changes), written back on every change.
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";

        private static readonly object sync = new object();
        private static Dictionary<string, string> values;
        private static string loadedPath;

        public static bool HasKey(string key)
        {
            lock (sync)
            {
                return Values().ContainsKey(key);
            }
        }

        // "" when the key is not set.
        public static string GetString(string key)
        {
            lock (sync)
            {
                string value;
                return Values().TryGetValue(key, out value) ? value : "";
            }
        }

        public static void SetString(string key, string value)
        {
            lock (sync)
            {
                Values()[key] = value;
                Write();
            }
        }

        /// <summary>
        /// SetString here already writes the file on each change, unlike Unity, which keeps changes
        /// in memory until Save or quit. So Save here only reads the file if needed and writes the
        /// current values back.
        /// </summary>
        public static void Save()
        {
            lock (sync)
            {
                Values();
                Write();
            }
        }

        private static string FilePath()
        {
            return Path.Combine(Application.persistentDataPath, FileName);
        }

        private static Dictionary<string, string> Values()
        {
            string path = FilePath();
            if (values == null || loadedPath != path)
            {
                values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                    : new Dictionary<string, string>();
                loadedPath = path;
            }
            return values;
        }

        private static void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(loadedPath));
            File.WriteAllText(loadedPath, JsonSerializer.Serialize(values));
        }
    }
}
