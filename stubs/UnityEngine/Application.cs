// Stand-in for UnityEngine.Application (Unity engine), for building and running off-engine.
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        // Raised for every Debug message, on the thread that logged it.
        public static event LogCallback logMessageReceived;

        // Set by Quit(); the host stops stepping frames once it sees it.
        internal static bool quitRequested;

        static Application()
        {
            persistentDataPath = Path.Combine(Path.GetTempPath(), companyName, productName);
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        // Where the game keeps files between runs; the host sets it from its command line.
        public static string persistentDataPath { get; internal set; }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static string version
        {
            get { return "1.0"; }
        }

        public static string productName
        {
            get { return "FitnessClub"; }
        }

        public static string companyName
        {
            get { return "DefaultCompany"; }
        }

        public static string bundleIdentifier
        {
            get { return "com.DefaultCompany.FitnessClub"; }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            quitRequested = true;
            Console.Out.WriteLine("Application.Quit");
        }

        // Called by Debug for each message; builds the caller's stack trace only when someone listens.
        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                // Skips this method, Debug's writer and the Debug method the caller called.
                handler(condition, stackTrace ?? new StackTrace(3, true).ToString(), type);
            }
        }
    }
}
