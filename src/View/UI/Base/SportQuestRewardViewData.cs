using UnityEngine;

namespace View.UI.Base
{
    /// <summary>
    /// One reward as a row shows it: icon and amount text.
    /// </summary>
    public class SportQuestRewardViewData
    {
        public Sprite icon;
        public string countTxt;
    }
}
