// Stand-in for GameAnalyticsSDK.GameAnalytics (GameAnalytics SDK), for building and running off-engine.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// The analytics service: each event and custom dimension is kept in events, as a line of text,
    /// and printed as "GameAnalytics: …"; nothing is sent anywhere.
    /// </summary>
    public static class GameAnalytics
    {
        /// <summary>
        /// Every call received, oldest first.
        /// </summary>
        public static readonly List<string> events = new List<string>();

        public static void Initialize()
        {
            Record("initialized");
        }

        public static void NewDesignEvent(string eventName)
        {
            Record("design " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Record("design " + eventName + " = " + eventValue);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record("resource " + flowType + " " + amount + " " + currency + " for " + itemType + "/" + itemId);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            Record("progression " + progressionStatus + " " + progression01 + ":" + progression02);
        }

        public static void SetCustomDimension01(string customDimension)
        {
            Record("custom dimension 01 = " + customDimension);
        }

        public static void SetCustomDimension02(string customDimension)
        {
            Record("custom dimension 02 = " + customDimension);
        }

        public static void SetCustomDimension03(string customDimension)
        {
            Record("custom dimension 03 = " + customDimension);
        }

        private static void Record(string line)
        {
            events.Add(line);
            Debug.Log("GameAnalytics: " + line);
        }
    }
}
