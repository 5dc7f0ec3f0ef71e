// The start: plays the Unity engine's part for the game (the host). It registers the scenes and prefabs composed in code,
// loads the boot scene, steps frames in real time and reads typed commands from standard input, one a line:
//   click PATH     a tap on that object (its Button's onClick, else its pointer handlers)
//   press PATH     a finger put down on that object and held (its pointer-down handlers)
//   release PATH   the finger lifted from that object (its pointer-up handlers)
//   wait SECONDS   let the game run
//   show [PATH]    print the active objects under PATH (all scenes when omitted) with their texts
//   quit           pause and quit messages, then exit (also at the end of input)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start
{
    public static class Program
    {
        const float frameSeconds = 1f / 30f;

        public static int Main(string[] args)
        {
            var options = Options.Parse(args);
            if (options == null)
            {
                Console.Error.WriteLine("usage: Start [--data DIR] [--server URL] [--user ID] [--name NAME] [--email EMAIL] [--friend ID:NAME]...");
                return 2;
            }
            Composition.Setup(options);
            SceneManager.LoadScene(Composition.bootScene);

            var commands = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                commands.Add("quit");
            });
            reader.IsBackground = true;
            reader.Start();

            var clock = Stopwatch.StartNew();
            double last = 0, waitUntil = 0;
            while (!EngineHost.quitRequested)
            {
                double now = clock.Elapsed.TotalSeconds;
                EngineHost.RunFrame((float)Math.Min(now - last, 0.1));
                last = now;
                string command;
                if (now >= waitUntil && commands.TryTake(out command))
                {
                    if (!Execute(command.Trim(), now, ref waitUntil))
                    {
                        break;
                    }
                }
                Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, frameSeconds - (clock.Elapsed.TotalSeconds - now))));
            }
            EngineHost.SendApplicationPause(true);
            EngineHost.SendApplicationQuit();
            return 0;
        }

        static bool Execute(string command, double now, ref double waitUntil)
        {
            var parts = command.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#"))
            {
                return true;
            }
            var argument = parts.Length > 1 ? parts[1].Trim() : null;
            switch (parts[0])
            {
                case "quit":
                    return false;
                case "wait":
                    double seconds;
                    if (double.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                    {
                        waitUntil = now + seconds;
                    }
                    break;
                case "click":
                case "press":
                case "release":
                    var target = argument == null ? null : GameObject.Find(argument);
                    var verb = parts[0];
                    var handled = target != null && (verb == "click" ? EngineHost.Click(target) : verb == "press" ? EngineHost.Press(target) : EngineHost.Release(target));
                    Console.WriteLine(target == null ? "> " + verb + ": no active object " + argument
                        : handled ? "> " + verb.TrimEnd('e') + "ed " + argument : "> " + verb + ": nothing handles a tap on " + argument);
                    break;
                case "show":
                    Show(argument);
                    break;
                default:
                    Console.WriteLine("> unknown command: " + command);
                    break;
            }
            return true;
        }

        public static void Show(string path)
        {
            IEnumerable<GameObject> roots;
            if (string.IsNullOrEmpty(path))
            {
                roots = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
            }
            else
            {
                var found = GameObject.Find(path);
                roots = found == null ? new GameObject[0] : new[] { found };
                if (found == null)
                {
                    Console.WriteLine("> show: no active object " + path);
                }
            }
            foreach (var root in roots)
            {
                Print(root.transform, 0);
            }
        }

        static void Print(Transform t, int depth)
        {
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            var line = new string(' ', depth * 2) + t.name;
            var text = t.GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(text.text))
            {
                line += ": \"" + text.text.Replace("\n", "\\n") + "\"";
            }
            Console.WriteLine(line);
            foreach (Transform child in t)
            {
                Print(child, depth + 1);
            }
        }
    }
}
