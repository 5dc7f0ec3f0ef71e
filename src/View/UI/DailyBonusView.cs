using Data;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Daily bonus window: the day, the reward every day gives, and the boxes to open.
    /// </summary>
    public class DailyBonusView : UIBaseViewList<DailyBonusViewItem>
    {
        public bool btnCloseOn
        {
            set { genericView.SetActive("btnClose", value); }
        }

        /// <summary>
        /// Counted from 0: day 0 reads as day 1.
        /// </summary>
        public int currentDay
        {
            set { genericView.SetText("currentDay", Loc.Get("dailyBonusDay") + " " + (value + 1)); }
        }

        public Cost mandatoryReward
        {
            set { genericView.GetComponent<CostViewSubList>("mandatoryReward").mediator.SetView(value, null); }
        }

        private void Awake()
        {
            BindCloseButton();
        }
    }
}
