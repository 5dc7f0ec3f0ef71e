using Data.Person;
using Logic.Facades;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// A sportsman type and how many the club has; a clock marks the ones in training.
    /// </summary>
    public class SportsmenViewItem : UIBaseViewListItem
    {
        private bool training;

        public string text
        {
            set { genericView.SetText("count", value); }
        }

        public string price
        {
            set { genericView.SetText("price", value); }
        }

        public SportsmanType sportType
        {
            set
            {
                genericView.SetSprite("icon", SportLaneQuestInfoViewData.GetSportsmanSprite(value));
                genericView.SetText("name", Data.Loc.Get("sportsman" + (int)value + "Name"));
            }
        }

        public bool showTimeIcon
        {
            set
            {
                training = value;
                genericView.SetActive("timeIcon", value);
            }
        }

        /// <summary>
        /// The row stands for sportsmen in training (it shows the clock).
        /// </summary>
        public bool isTraining
        {
            get { return training; }
            set { showTimeIcon = value; }
        }
    }
}
