// Stand-in for AppodealAds.Unity.Common.IRewardedVideoAdListener (Appodeal ads SDK), for building and running off-engine.

namespace AppodealAds.Unity.Common
{
    /// <summary>
    /// What the ad network tells the game about its rewarded video.
    /// </summary>
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoClosed();
        void onRewardedVideoFinished(int amount, string name);
    }
}
