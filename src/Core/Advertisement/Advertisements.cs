/*
 * Limits how often rewarded videos may be offered and brokers the ad network. AdvertisementsData
 * holds the time left in the current period and the number of videos watched in it; Update counts
 * the time down and, when a period ends, starts a new one and resets the count. The limit depends
 * on the player level and on whether in-app purchases were made, both passed in through
 * SetupCurLevel and SetupInAppsCount. Start creates the network object, and Init, which must come
 * after Start, supplies the saved data; until Init, no video is reported as available and the
 * timer does not run. Showing a video mutes music and sound, which are restored when it finishes
 * or is closed early.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace Core.Advertisement
{
    public class AdvertisementsData
    {
        public float curPeriodTimeLeft;
        public int videoWatchedCount;

        public AdvertisementsData()
        {
            curPeriodTimeLeft = 0;
            videoWatchedCount = 0;
        }

        public void SpendTime(float seconds)
        {
            // Subtracts without clamping; Update treats zero or less as the end of the period.
            curPeriodTimeLeft -= seconds;
        }
    }

    public class Advertisements : MonoBehaviour
    {
        public enum ShowResult
        {
            Finished,
            Skipped,
            Failed
        }

        public static Advertisements instance { get; private set; }
        public string videoAdvertisementsZoneId;

        private IAdverticementNetwork currentNetwork;

        /// <summary>
        /// One hour, the period used below limit2Level.
        /// </summary>
        private const float cPeriodSeconds = 1 * 60 * 60;
        public System.Action UpdateAdverticementEnabled_Callback;

        private AdvertisementsData advertisementData;
        public AdvertisementsData data { get { return advertisementData; } }

        private bool wasSoundOn;
        private bool wasMusicOn;

        private int inAppsCount = 0;
        private int curLevel = 0;

        private void Awake()
        {
            // The first instance to wake becomes the singleton; later ones keep running but cannot
            // be reached through instance.
            if (instance == null)
            {
                instance = this;
            }
        }

        private void Start()
        {
            if (currentNetwork == null)
            {
                currentNetwork = new AppodealScript();
                // Subscribed here so that the watched count and the sound restore run for every
                // finished video, ahead of any per-show callback.
                currentNetwork.onRewardedVideoWatched += OnVideoWatched;
            }
        }

        private void Update()
        {
            if (advertisementData == null)
                return;

            advertisementData.curPeriodTimeLeft -= Time.deltaTime;
            if (advertisementData.curPeriodTimeLeft <= 0)
            {
                var balance = Data.DataTables.instance.balanceData.Advertisement;

                // Example: with limit2Level 5, a player at level 3 gets a 3600-second period and
                // one at level 5 gets limit2Period; the count then starts again from zero.
                advertisementData.curPeriodTimeLeft = (curLevel < balance.limit2Level) ? cPeriodSeconds : (float)balance.limit2Period.TotalSeconds;
                advertisementData.videoWatchedCount = 0;
                // Listeners are notified because the reset can make videos allowed again.
                if (UpdateAdverticementEnabled_Callback != null)
                    UpdateAdverticementEnabled_Callback();
            }
        }

        private bool IsRewardedVideoEnableCanShow()
        {
            if (advertisementData == null)
                return false;

            var balance = Data.DataTables.instance.balanceData.Advertisement;
            // The level picks the pair of limits, and having any in-app purchases picks which one
            // of the pair applies. Example: below limit2Level with inAppsCount 2,
            // viewsForPeriod_WithInApps is the cap, and with 3 videos watched and a cap of 3
            // nothing more can be shown.
            var limit = curLevel < balance.limit2Level ? balance.viewsForPeriod : balance.limit2ViewsForPeriod;
            var limitWithInApps = curLevel < balance.limit2Level ? balance.viewsForPeriod_WithInApps : balance.limit2ViewsForPeriod_WithInApps;
            var countAllowed = (inAppsCount <= 0) ? limit : limitWithInApps;
            return advertisementData.videoWatchedCount < countAllowed;
        }

        private void OnVideoWatched()
        {
            advertisementData.videoWatchedCount++;

            // Listeners are notified only when this view used up the allowance.
            if(!IsRewardedVideoEnableCanShow())
            {
                if (UpdateAdverticementEnabled_Callback != null)
                    UpdateAdverticementEnabled_Callback();
            }
            // Restores the settings that ShowRewardedAd saved when the video started.
            Sound.instance.musicOn = wasMusicOn;
            Sound.instance.soundOn = wasSoundOn;
        }

        public event OnRewardedVideoAvailable onRewardedVideoAvailable
        {
            // Forwarded to the network object, which exists only after Start, so subscribing
            // earlier throws a NullReferenceException.
            add { currentNetwork.onRewardedVideoAvailable += value; }
            remove { currentNetwork.onRewardedVideoAvailable -= value; }
        }

        public event OnRewardedVideoWatched onRewardedVideoWatched
        {
            add { currentNetwork.onRewardedVideoWatched += value; }
            remove { currentNetwork.onRewardedVideoWatched -= value; }
        }

        public void Init(AdvertisementsData advertisementData_)
        {
            // A null argument starts with a zero timer, which Update turns into a fresh period on
            // the next frame.
            advertisementData = (advertisementData_ == null) ? new AdvertisementsData() : advertisementData_;
            currentNetwork.Init();
        }

        public void UpdateAds()
        {
            currentNetwork.UpdateAds();
        }

        public void RequestRewardedVideo()
        {
            currentNetwork.RequestRewardedVideo();
        }

        public bool ShowRewardedAd(System.Action<ShowResult, int, string> callback)
        {
            // Finished results get their sound back from OnVideoWatched, which the network raises
            // before this callback.
            var result = currentNetwork.ShowRewardedAd((showResult, amount, currencyName) =>
            {
                // A video closed before its end is not counted, but gives the sound back too.
                if (showResult != ShowResult.Finished)
                {
                    Sound.instance.musicOn = wasMusicOn;
                    Sound.instance.soundOn = wasSoundOn;
                }
                if (callback != null)
                    callback(showResult, amount, currencyName);
            });
            if(result)
            {
                // Settings are saved and muted only when the show actually began; if it did not
                // start, nothing changes.
                wasMusicOn = Sound.instance.musicOn;
                wasSoundOn = Sound.instance.soundOn;
                Sound.instance.musicOn = false;
                Sound.instance.soundOn = false;
            }
            return result;
        }

        public bool IsRewardedVideoAvailable()
        {
            // The local view limit is checked before asking the network whether a video is loaded.
            if (!IsRewardedVideoEnableCanShow())
                return false;
            return currentNetwork.IsRewardedVideoAvailable();
        }

        public void SetupCurLevel(int level)
        {
            curLevel = level;
            currentNetwork.SetupCurLevel(level);
        }

        public void SetupInAppsCount(int count)
        {
            inAppsCount = count;
            currentNetwork.SetupInAppsCount(count);
        }
    }
}
