using UnityEngine;
using View.UI.Base;

namespace View.UI.HUD
{
    /// <summary>
    /// A row of stars, "Star0" to "Star(maxLevel-1)", of which the first level ones are lit.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Stars Icon")]
    public class StarsIcon : UIGenericMonoBehaviour
    {
        public int maxLevel = 3;

        public int level
        {
            set
            {
                for (int i = 0; i < maxLevel; i++)
                    genericView.SetActive("Star" + i, i < value);
            }
        }
    }
}
