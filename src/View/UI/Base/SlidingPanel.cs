/*
 * Slides the panel between its resting local position and a spot one rect-height lower, using
 * LeanTween. Show switches the object on at the lower spot and tweens it up. Hide tweens it down,
 * then switches it off and puts it back at rest. The resting position is captured once, by
 * whichever of Start, Show or Hide runs first, and tweenId holds the running tween so that each
 * new call cancels it before starting its own.
 */
using UnityEngine;

namespace View.UI.Base
{
    /// <summary>
    /// A HUD panel that slides in from below when shown and out again when hidden; it is switched
    /// off while hidden.
    /// </summary>
    public class SlidingPanel : UIGenericMonoBehaviour
    {
        public float slideTime = 0.3f;

        private Vector3 shownPosition;
        private bool positionKnown;
        /// <summary>
        /// Id of the running LeanTween, 0 when none; each completion callback resets it so
        /// CancelTween leaves finished tweens alone.
        /// </summary>
        private int tweenId;

        protected void Start()
        {
            RememberShownPosition();
        }

        public void Show()
        {
            // Needed here as well because Start does not run while the panel starts inactive, so
            // Show can come first.
            RememberShownPosition();
            CancelTween();
            // An already active panel, for instance one halfway through Hide, slides up from where
            // it is instead of jumping down first.
            if (!gameObject.activeSelf)
            {
                transform.localPosition = HiddenPosition();
                gameObject.SetActive(true);
            }
            tweenId = LeanTween.moveLocal(gameObject, shownPosition, slideTime)
                .setEase(LeanTweenType.easeOutCubic)
                .setOnComplete(() => tweenId = 0).id;
        }

        public void Hide()
        {
            if (!gameObject.activeSelf)
                return;

            RememberShownPosition();
            CancelTween();
            tweenId = LeanTween.moveLocal(gameObject, HiddenPosition(), slideTime)
                .setEase(LeanTweenType.easeInCubic)
                .setOnComplete(() =>
                {
                    tweenId = 0;
                    gameObject.SetActive(false);
                    // Putting the panel back at rest while it is off lets the next Show move it
                    // down again before switching it on.
                    transform.localPosition = shownPosition;
                }).id;
        }

        private void RememberShownPosition()
        {
            if (positionKnown)
                return;
            // Captured only once, since later calls may see a position halfway through a tween.
            shownPosition = transform.localPosition;
            positionKnown = true;
        }

        private Vector3 HiddenPosition()
        {
            var rectTransform = transform as RectTransform;
            // Without a RectTransform the offset is zero, so nothing moves. With rect height 200
            // and rest at (0, 50, 0), the hidden spot is (0, -150, 0).
            float height = rectTransform != null ? rectTransform.rect.height : 0f;
            return shownPosition - new Vector3(0f, height, 0f);
        }

        private void CancelTween()
        {
            if (tweenId != 0)
            {
                // Stopping the current tween means a Show during a Hide never reaches the Hide's
                // switch-off.
                LeanTween.cancel(tweenId);
                tweenId = 0;
            }
        }
    }
}
