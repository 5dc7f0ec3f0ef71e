using UnityEngine;
using View.UI.Base;

namespace View.UI.HUD
{
    /// <summary>
    /// The stat cells of an exercise, "Stat0", "Stat1" and so on.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Stats Grid")]
    public class StatsGrid : UIGenericMonoBehaviour
    {
        public StatsGridItem this[int index]
        {
            get { return genericView.GetComponent<StatsGridItem>("Stat" + index); }
        }
    }
}
