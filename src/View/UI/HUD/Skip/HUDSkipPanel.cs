/*
 * Shows the time left on a running exercise and what skipping it costs. Display stores the end
 * time, price function, skip action and close test, then activates the panel. Update re-runs
 * Refresh every frame while the panel is active, and Refresh hides it once time is up or the close
 * test returns true.
 */
using System;
using UnityEngine;
using View.UI.Base;

namespace View.UI.HUD.Skip
{
    /// <summary>
    /// Offer to skip a running exercise: time left and its price in bucks, refreshed every frame.
    /// The panel closes itself when the time is up or when the close condition holds.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Skip Panel")]
    public class HUDSkipPanel : UIGenericMonoBehaviour
    {
        private DateTime endTime;
        private Func<int, int> priceForSeconds;
        private Action onSkip;
        private Func<bool> closeCondition;

        void Awake()
        {
            gameObject.SetActive(false);
            // The lambda reads onSkip at click time, so it runs the action from the latest Display
            // and does nothing after Hide has cleared it.
            genericView.SetButtonCallback("btnSkip", () => { if (onSkip != null) onSkip(); });
        }

        public void Display(DateTime endTime, Func<int, int> priceForSeconds, Action onSkip, Func<bool> closeCondition)
        {
            this.endTime = endTime;
            this.priceForSeconds = priceForSeconds;
            this.onSkip = onSkip;
            this.closeCondition = closeCondition;

            gameObject.SetActive(true);
            Refresh();
        }

        public void Hide()
        {
            onSkip = null;
            closeCondition = null;
            gameObject.SetActive(false);
        }

        void Update()
        {
            Refresh();
        }

        private void Refresh()
        {
            TimeSpan left = endTime - DateTime.UtcNow;
            if (left <= TimeSpan.Zero || (closeCondition != null && closeCondition()))
            {
                Hide();
                return;
            }

            genericView.SetText("timeLeft", PrintHelper.GetTimeString(left));
            // Seconds are rounded before pricing: 90.4 s left asks for priceForSeconds(90) and
            // 90.6 s for 91; with no price function the label reads 0.
            int price = priceForSeconds != null ? priceForSeconds(Mathf.RoundToInt((float)left.TotalSeconds)) : 0;
            genericView.SetText("price", price.ToString());
        }
    }
}
