using System;
using UnityEngine;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// A new rank is reached: the rank and its reward, taken with the claim button.
    /// </summary>
    public class RankLevelUpView : UIBaseView
    {
        [HideInInspector] public Action OnClaim;

        public int rank
        {
            set { genericView.SetText("rank", value.ToString()); }
        }

        public int reward
        {
            set { genericView.SetText("reward", value.ToString()); }
        }

        private void Awake()
        {
            genericView.SetButtonCallback("btnClaim", () =>
            {
                Hide();
                if (OnClaim != null)
                    OnClaim();
            });
        }
    }
}
