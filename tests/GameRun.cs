using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The game started the way the start program starts it (same composition), on its own data folder, with
    /// frames stepped by the test and every error the game logs collected.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public readonly string dataPath;
        public readonly List<string> errors = new List<string>();

        public GameRun(string dataPath = null, string serverUrl = null)
        {
            this.dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-run-" + Guid.NewGuid().ToString("N"));
            Application.logMessageReceived += OnLog;
            Composition.Setup(new Options { dataPath = this.dataPath, serverUrl = serverUrl });
            SceneManager.LoadScene(Composition.bootScene);
        }

        void OnLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            {
                errors.Add(condition);
            }
        }

        /// <summary>Steps frames in real time until the condition holds; false when it never did.</summary>
        public bool RunUntil(Func<bool> condition, float seconds = 20f)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                EngineHost.RunFrame(0.02f);
                if (condition())
                {
                    return true;
                }
            }
            return false;
        }

        public void Wait(float seconds)
        {
            RunUntil(() => false, seconds);
        }

        public bool Started
        {
            get { return Core.PersistentCore.globalState == Core.GlobalState.Game && GameObject.Find("/_MainGame") != null; }
        }

        public static string Text(string path)
        {
            var go = GameObject.Find(path);
            return go == null ? null : go.GetComponent<Text>().text;
        }

        public static bool Click(string path)
        {
            return EngineHost.Click(GameObject.Find(path));
        }

        public void Dispose()
        {
            // The player closes the open window first: some presenters listen to the game only while theirs is shown.
            var gui = GameObject.Find("/_GUIRoot");
            if (gui != null)
            {
                gui.GetComponent<View.UI.GUIRoot>().windows.ShowDefault();
            }
            EngineHost.SendApplicationPause(true);
            EngineHost.SendApplicationQuit();
            foreach (var root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray())
            {
                Object.DestroyImmediate(root.gameObject);
            }
            Application.logMessageReceived -= OnLog;
        }
    }
}
