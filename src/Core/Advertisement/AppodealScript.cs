/*
 * Adapts the Appodeal rewarded video SDK to the game's ad network interface. The SDK listener
 * callbacks only set flags under a lock. UpdateAds, called by the owner, turns those flags into
 * the watched and available events and into the callback stored by the last ShowRewardedAd, so
 * those handlers run on the thread that calls UpdateAds. Init must run before requests or shows do
 * anything, and the level and in-app state are passed to the SDK as custom rules.
 */
using UnityEngine;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

namespace Core.Advertisement
{
    public class AppodealScript : IRewardedVideoAdListener, IAdverticementNetwork
    {
        private OnRewardedVideoAvailable onRewardedVideoAvailableEvent;
        private OnRewardedVideoWatched onRewardedVideoWatchedEvent;

        /// <summary>
        /// Set for each show and kept afterwards; the next ShowRewardedAd replaces or clears it.
        /// </summary>
        private System.Action<Advertisements.ShowResult, int, string> callback = null;

        /// <summary>
        /// True from a successful show until the video finishes or is closed; onRewardedVideoClosed
        /// uses it to tell a skip from a normal close.
        /// </summary>
        private bool isShowing = false;
        private int rewardAmount = 0;
        private string rewardCurrencyName;
        private bool wasRewarded = false;
        private bool wasSkipped = false;
        private bool wasVideoLoaded = false;

        private const float cRequestCoolDown = 2f;
        private string appKey = "YOUR_APPODEAL_APP_KEY";
        private bool inited = false;

        public AppodealScript()
        {
            inited = false;
        }

        public event OnRewardedVideoAvailable onRewardedVideoAvailable
        {
            add { onRewardedVideoAvailableEvent += value; }
            remove { onRewardedVideoAvailableEvent -= value; }
        }

        public event OnRewardedVideoWatched onRewardedVideoWatched
        {
            add { onRewardedVideoWatchedEvent += value; }
            remove { onRewardedVideoWatchedEvent -= value; }
        }

        public void onRewardedVideoLoaded()
        {
            lock (this)
            {
                Debug.Log("Rewarded Video is loaded.");
                wasVideoLoaded = true;
            }
        }

        public void onRewardedVideoFailedToLoad()
        {
            Debug.Log("Video failed to load.");
        }

        public void onRewardedVideoShown()
        {
            Debug.Log("Video was shown.");
        }

        public void onRewardedVideoClosed()
        {
            lock (this)
            {
                // Closed while still showing: the video was not finished.
                if (isShowing)
                    wasSkipped = true;
                // A finish clears isShowing first, so a close that follows it is not treated as a
                // skip; clearing it here also lets InnerRequest cache again.
                isShowing = false;
                Debug.Log("Video closed");
            }
        }

        public void onRewardedVideoFinished(int amount, string name)
        {
            lock (this)
            {
                rewardAmount = amount;
                // The currency name stored for the callback is a fixed string; the name argument
                // is only logged.
                rewardCurrencyName = "FitBucks";
                isShowing = false;
                // Picked up by the next UpdateAds, which raises the watched event and the Finished
                // callback.
                wasRewarded = true;
                Debug.Log("Reward: " + amount + " " + name);
            }
        }

        private void InnerRequest()
        {
            // Caching is skipped before Init, while a video is already loaded, and while one is
            // showing.
            if (!inited || Appodeal.isLoaded(Appodeal.REWARDED_VIDEO) || isShowing)
                return;
            Appodeal.cache(Appodeal.REWARDED_VIDEO);
        }

        void IAdverticementNetwork.Init()
        {
            if (inited)
                return;
            // The guard above makes repeated Init calls do nothing; the listener is registered
            // right after initialisation so that load and reward callbacks reach this object.
            Appodeal.setSmartBanners(false);
            Appodeal.initialize(appKey, Appodeal.REWARDED_VIDEO);
            Appodeal.setRewardedVideoCallbacks(this);
            inited = true;
            Debug.Log("APPODEAL: Inited");
        }

        void IAdverticementNetwork.UpdateAds()
        {
            if(!inited)
            {
                // Before Init, pending flags are dropped rather than delivered.
                wasRewarded = false;
                wasVideoLoaded = false;
            } else
            {
                lock (this)
                {
                    // The watched event fires before the Finished callback, so Advertisements has
                    // counted the view and restored the sound before the caller's callback runs.
                    if (wasRewarded)
                    {
                        wasRewarded = false;
                        if (onRewardedVideoWatchedEvent != null)
                            onRewardedVideoWatchedEvent();
                        if (callback != null)
                            callback(Advertisements.ShowResult.Finished, rewardAmount, rewardCurrencyName);
                    }
                    // A reward and a skip can both be pending in one call, and they are delivered
                    // in this order.
                    if (wasSkipped)
                    {
                        wasSkipped = false;
                        if (callback != null)
                            callback(Advertisements.ShowResult.Skipped, 0, null);
                    }
                    if (wasVideoLoaded)
                    {
                        wasVideoLoaded = false;
                        if (onRewardedVideoAvailableEvent != null)
                            onRewardedVideoAvailableEvent();
                    }
                }
            }
        }

        void IAdverticementNetwork.RequestRewardedVideo()
        {
            InnerRequest();
        }

        bool IAdverticementNetwork.ShowRewardedAd(System.Action<Advertisements.ShowResult, int, string> callback)
        {
            Debug.Log("SHOW REWARDED: inited=" + inited + " isLoaded=" + Appodeal.isLoaded(Appodeal.REWARDED_VIDEO));
            if (!inited)
                return false;

            // Cleared first so that a failed or refused show cannot leave an older callback to be
            // fired by a later UpdateAds.
            this.callback = null;

            if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
            {
                this.callback = callback;
                // The result of Appodeal.show becomes both isShowing and the return value, which
                // Advertisements uses to decide whether to mute sound.
                isShowing = Appodeal.show(Appodeal.REWARDED_VIDEO);
                Debug.Log("SHOWING " + isShowing);
                return isShowing;
            }
            return false;
        }

        bool IAdverticementNetwork.IsRewardedVideoAvailable()
        {
            return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
        }

        void IAdverticementNetwork.SetupCurLevel(int level)
        {
            Appodeal.setCustomRule("Level", level);
            Debug.Log("APPODEAL: Level = " + level);
        }

        void IAdverticementNetwork.SetupInAppsCount(int count)
        {
            // Only whether any purchase was made is sent: counts of 3 and 1 both send true, and
            // zero or less sends false.
            bool wasInApps = count > 0;
            Appodeal.setCustomRule("WasInApps", wasInApps);
            Debug.Log("APPODEAL: WasInApps = " + wasInApps);
        }
    }
}
