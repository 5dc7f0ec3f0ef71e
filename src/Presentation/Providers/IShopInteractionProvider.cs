using System;
using Data;

namespace Presentation.Providers
{
    /// <summary>
    /// Rewarded video through the shop: whether one can be shown, showing it, and granting its
    /// reward.
    /// </summary>
    public interface IShopInteractionProvider
    {
        bool ShowRewardedAd(Action<bool, Cost> onFinished);
        bool IsRewardedVideoAvailable();
        void ConfirmAdReward(Cost reward);
    }
}
