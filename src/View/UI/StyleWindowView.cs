using System;
using UnityEngine.UI;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Club style window: the style level with its points, what the gym size and the decor add,
    /// and buttons to buy decor or expand the gym.
    /// </summary>
    public class StyleWindowView : UIBaseView
    {
        public event Action onBuyDecorPress;
        public event Action onGymExpandPress;

        private void Awake()
        {
            BindCloseButton();
            genericView.SetButtonCallback("btnBuyDecor", () => { if (onBuyDecorPress != null) onBuyDecorPress(); });
            genericView.SetButtonCallback("btnExpand", () => { if (onGymExpandPress != null) onGymExpandPress(); });
        }

        public void SetStyleLevelData(int level, int points, int maxPoints)
        {
            genericView.SetText("styleLevel", level.ToString());
            genericView.SetText("stylePoints", points + "/" + maxPoints);
            genericView.GetComponent<Slider>("styleBar").value = maxPoints > 0 ? (float)points / maxPoints : 0f;
        }

        public void SetStyleExpandData(int gymSize, int stylePoints)
        {
            genericView.SetText("gymSize", gymSize.ToString());
            genericView.SetText("gymSizeStyle", "+" + stylePoints);
        }

        public void SetDecorStylePoints(int decorCount, int stylePoints)
        {
            genericView.SetText("decorCount", decorCount.ToString());
            genericView.SetText("decorStyle", "+" + stylePoints);
        }
    }
}
