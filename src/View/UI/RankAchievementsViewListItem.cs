/*
 * Fills one task row through named parts of its generic view: the setters write texts, sprites and
 * the slider value and switch parts on or off, and Awake wires the claim and hint buttons. The
 * owner sets idx and OnClaim_Callback, so a press reports which row was claimed. progressOn,
 * claimOn and completedOn are separate switches, so the caller must pick which state shows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// One rank task: title, subtitle, icon, reward, and either its progress, its claim button or
    /// its done mark. The hint button opens the task's hint.
    /// </summary>
    public class RankAchievementsViewListItem : UIBaseViewListItem
    {
        /// <summary>
        /// The task's hint panel.
        /// </summary>
        public class Hint
        {
            private readonly UIGenericView view;

            public Hint(UIGenericView view)
            {
                this.view = view;
            }

            public string title
            {
                set { view.SetText("title", value); }
            }

            public string desc
            {
                set { view.SetText("desc", value); }
            }
        }

        /// <summary>
        /// Called with the row's idx when the claim button is pressed.
        /// </summary>
        [HideInInspector] public Action<int> OnClaim_Callback;

        public Hint hint
        {
            // Each read builds a new Hint over the same "hint" child view, so a wrapper holds no
            // state of its own.
            get { return new Hint(genericView.GetComponent<UIGenericView>("hint")); }
        }

        public string title
        {
            set { genericView.SetText("title", value); }
        }

        public string subTitle
        {
            set { genericView.SetText("subTitle", value); }
        }

        public Sprite icon
        {
            set { genericView.SetSprite("icon", value); }
        }

        public int reward
        {
            // The number is shown through ToString, so 250 reads "250".
            set { genericView.SetText("reward", value.ToString()); }
        }

        public string steps
        {
            set { genericView.SetText("steps", value); }
        }

        public float progress
        {
            set { genericView.GetComponent<Slider>("progressBar").value = value; }
        }

        public bool claimOn
        {
            set { genericView.SetActive("btnClaim", value); }
        }

        public bool progressOn
        {
            set
            {
                // The steps text and the progress bar always show and hide together.
                genericView.SetActive("steps", value);
                genericView.SetActive("progressBar", value);
            }
        }

        public bool completedOn
        {
            set { genericView.SetActive("completedIcon", value); }
        }

        private void Awake()
        {
            // The callback and idx are read when the button is pressed, not when it is bound, so
            // both may be set after Awake. With no callback set, a press does nothing.
            genericView.SetButtonCallback("btnClaim", () => { if (OnClaim_Callback != null) OnClaim_Callback(idx); });
            // Toggles the hint by reading its own activeSelf and setting the opposite.
            genericView.SetButtonCallback("btnHint", () => genericView.SetActive("hint", !genericView.GetTransform("hint").gameObject.activeSelf));
            // The hint starts hidden, so the first press of btnHint opens it.
            genericView.SetActive("hint", false);
        }
    }
}
