namespace Core.Advertisement
{
    public delegate void OnRewardedVideoAvailable();
    public delegate void OnRewardedVideoWatched();

    /// <summary>
    /// An ad network that shows rewarded videos (Advertisements drives one). Events are raised
    /// from UpdateAds, on the caller's thread.
    /// </summary>
    public interface IAdverticementNetwork
    {
        /// <summary>
        /// A rewarded video has been loaded and can be shown.
        /// </summary>
        event OnRewardedVideoAvailable onRewardedVideoAvailable;

        /// <summary>
        /// A rewarded video was watched to its end.
        /// </summary>
        event OnRewardedVideoWatched onRewardedVideoWatched;

        void Init();

        /// <summary>
        /// Called regularly: delivers what the network reported since the last call.
        /// </summary>
        void UpdateAds();

        void RequestRewardedVideo();

        /// <summary>
        /// Starts showing a loaded video; false when none can be shown. The callback gets the
        /// result with the reward amount and currency name.
        /// </summary>
        bool ShowRewardedAd(System.Action<Advertisements.ShowResult, int, string> callback);

        bool IsRewardedVideoAvailable();

        void SetupCurLevel(int level);

        void SetupInAppsCount(int count);
    }
}
