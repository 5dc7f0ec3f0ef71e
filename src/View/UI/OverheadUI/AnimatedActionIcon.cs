/*
 * Adds motion and fading to an action icon. The overhead refresh asks GetAnimationOffset for a
 * screen offset and then calls OnShownUpdate, both with the seconds since the icon was shown.
 * VerticalFading rises linearly and fades to zero over autoHideDelay, or one period without it;
 * JumpingTimer bounces once a period and stays fully opaque.
 */
using UnityEngine;

namespace View.UI.OverheadUI
{
    /// <summary>
    /// A single action icon that moves: VerticalFading rises and fades out over its autoHideDelay
    /// (or one period), JumpingTimer bounces once a period.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Animated Action Icon")]
    public class AnimatedActionIcon : SingleActionIcon
    {
        public enum AnimationType
        {
            VerticalFading,
            JumpingTimer,
        }

        public AnimationType animationType;
        [Tooltip("Screen units the icon rises or jumps.")]
        public float animationHeight = 40f;
        [Tooltip("Seconds of one jump, or of the rise without autoHideDelay.")]
        public float animationPeriod = 1f;

        /// <summary>
        /// 1 when fully seen, down to 0 when faded out.
        /// </summary>
        public float alpha { get; private set; }

        protected override Vector3 GetAnimationOffset(float shownTime)
        {
            // A zero or negative period falls back to 1 second, so the divisions below stay
            // finite.
            float period = animationPeriod > 0f ? animationPeriod : 1f;
            switch (animationType)
            {
                case AnimationType.VerticalFading:
                    // Example: autoHideDelay 2 and height 40 give an offset of 10 at 0.5 s, then
                    // 40 from 2 s on.
                    float duration = autoHideDelay > 0f ? autoHideDelay : period;
                    return new Vector3(0f, animationHeight * Mathf.Clamp01(shownTime / duration), 0f);
                case AnimationType.JumpingTimer:
                    // phase runs from 0 to 1 within each period, so the sine peaks halfway: with
                    // period 1, 0.25 s in gives about 28.3 of 40.
                    float phase = (shownTime % period) / period;
                    return new Vector3(0f, animationHeight * Mathf.Abs(Mathf.Sin(phase * (float)System.Math.PI)), 0f);
            }
            return Vector3.zero;
        }

        protected override void OnShownUpdate(float shownTime)
        {
            if (animationType == AnimationType.VerticalFading)
            {
                float duration = autoHideDelay > 0f ? autoHideDelay : (animationPeriod > 0f ? animationPeriod : 1f);
                alpha = 1f - Mathf.Clamp01(shownTime / duration);
            }
            else
            {
                alpha = 1f;
            }
            // Without a CanvasGroup, alpha is only kept in the property.
            CanvasGroup group = GetComponent<CanvasGroup>();
            if (group != null)
            {
                group.alpha = alpha;
            }
        }
    }
}
