/*
 * Writes one stat cell: the sprite goes to the "StatIcon" child and the amount text to the
 * "StatAmount" child of the generic view.
 */
using UnityEngine;
using View.UI.Base;

namespace View.UI.HUD
{
    /// <summary>
    /// One stat cell: stat icon and amount.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Stats Grid Item")]
    public class StatsGridItem : UIGenericMonoBehaviour
    {
        public Sprite spriteStatIcon
        {
            set { genericView.SetSprite("StatIcon", value); }
        }

        public string txtStatAmount
        {
            set { genericView.SetText("StatAmount", value); }
        }
    }
}
