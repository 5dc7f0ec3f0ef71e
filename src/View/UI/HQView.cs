using System;
using UnityEngine;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// The headquarters building's window, leading to the rank achievements.
    /// </summary>
    public class HQView : UIBaseView
    {
        [HideInInspector] public Action onAchievementsClick;

        private void Awake()
        {
            BindCloseButton();
            genericView.SetButtonCallback("btnAchievements", () => { if (onAchievementsClick != null) onAchievementsClick(); });
        }
    }
}
