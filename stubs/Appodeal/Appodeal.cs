// Stand-in for AppodealAds.Unity.Api.Appodeal (Appodeal ads SDK), for building and running off-engine.
using System;
using System.Collections.Generic;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Api
{
    /// <summary>
    /// An ad network that has a rewarded video ready as soon as it is asked to cache one (or, as the
    /// SDK's default auto-cache does, once rewarded video is initialized and again after each show),
    /// and plays it in no time: on the frame after show() the listener hears shown, finished (with
    /// the reward below) and closed.
    /// </summary>
    public static class Appodeal
    {
        public const int REWARDED_VIDEO = 128;

        /// <summary>
        /// Reward reported when a rewarded video finishes.
        /// </summary>
        public static int standInRewardAmount = 1;
        public static string standInRewardCurrency = "FitBucks";

        /// <summary>
        /// Targeting rules the game has set, by name.
        /// </summary>
        public static readonly Dictionary<string, object> customRules = new Dictionary<string, object>();

        private static int initializedTypes;
        private static bool smartBanners;
        private static bool rewardedVideoLoaded;
        private static IRewardedVideoAdListener rewardedVideoListener;
        private static GameObject driverObject;
        private static readonly Queue<KeyValuePair<int, Action>> pending = new Queue<KeyValuePair<int, Action>>();

        public static void initialize(string appKey, int adTypes)
        {
            initializedTypes |= adTypes;
            rewardedVideoLoaded |= (adTypes & REWARDED_VIDEO) != 0;
            Debug.Log("Appodeal: initialized (ad types " + adTypes + ")");
        }

        public static void setSmartBanners(bool value)
        {
            smartBanners = value;
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            rewardedVideoListener = listener;
        }

        public static void setCustomRule(string name, int value)
        {
            customRules[name] = value;
        }

        public static void setCustomRule(string name, bool value)
        {
            customRules[name] = value;
        }

        /// <summary>
        /// Loads a rewarded video at once; it fails only when rewarded video was not initialized.
        /// </summary>
        public static void cache(int adTypes)
        {
            if ((adTypes & REWARDED_VIDEO) == 0)
                return;
            if ((initializedTypes & REWARDED_VIDEO) == 0)
            {
                if (rewardedVideoListener != null)
                    rewardedVideoListener.onRewardedVideoFailedToLoad();
                return;
            }
            rewardedVideoLoaded = true;
            if (rewardedVideoListener != null)
                rewardedVideoListener.onRewardedVideoLoaded();
        }

        public static bool isLoaded(int adTypes)
        {
            return (adTypes & REWARDED_VIDEO) != 0 && rewardedVideoLoaded;
        }

        /// <summary>
        /// Plays the cached rewarded video; false when none is cached. The video is used up, and
        /// its callbacks arrive on the next frame, after show has returned.
        /// </summary>
        public static bool show(int adTypes)
        {
            if ((adTypes & REWARDED_VIDEO) == 0 || !rewardedVideoLoaded)
                return false;

            rewardedVideoLoaded = false;
            Debug.Log("Appodeal: rewarded video shown");
            IRewardedVideoAdListener listener = rewardedVideoListener;
            int amount = standInRewardAmount;
            string currency = standInRewardCurrency;
            Later(() =>
            {
                if (listener == null)
                    return;
                listener.onRewardedVideoShown();
                listener.onRewardedVideoFinished(amount, currency);
                listener.onRewardedVideoClosed();
                cache(REWARDED_VIDEO);
            });
            return true;
        }

        private static void Later(Action action)
        {
            if (driverObject == null)
            {
                driverObject = new GameObject("~Appodeal");
                UnityEngine.Object.DontDestroyOnLoad(driverObject);
                driverObject.AddComponent<Driver>();
            }
            pending.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        /// <summary>
        /// The hidden object's component: delivers the callbacks queued in earlier frames.
        /// </summary>
        private sealed class Driver : MonoBehaviour
        {
            private void Update()
            {
                while (pending.Count > 0 && pending.Peek().Key < Time.frameCount)
                    pending.Dequeue().Value();
            }
        }
    }
}
