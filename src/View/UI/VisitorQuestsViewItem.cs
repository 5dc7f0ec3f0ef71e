using System;
using Data.Quests;
using Logic.Quests;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// A row of the visitor quests list in one of three modes: a visitor's quest (name, objectives
    /// done, expected reward), the timer until a new visitor quest (with a skip button), or the
    /// style level that brings the next visitor.
    /// </summary>
    public class VisitorQuestsViewItem : UIBaseViewListItem
    {
        public enum VisitorQuestsViewItemType
        {
            Quest,
            Timer,
            NextVisitor
        }

        /// <summary>
        /// Raised by the skip button of a timer row.
        /// </summary>
        public event Action skipHandler;

        private VisitorQuestsViewItemType _itemType = VisitorQuestsViewItemType.Quest;

        public VisitorQuestsViewItemType itemType
        {
            get { return _itemType; }
        }

        public override bool selected
        {
            get { return base.selected; }
            set
            {
                base.selected = value;
                genericView.SetActive("selectedBack", value);
            }
        }

        public string visitorName
        {
            set { genericView.SetText("visitorName", value); }
        }

        public string time
        {
            set { genericView.SetText("time", value); }
        }

        public int skipPrice
        {
            set { genericView.SetText("skipPrice", value.ToString()); }
        }

        private void Awake()
        {
            genericView.SetButtonCallback("btnSkip", () => { if (skipHandler != null) skipHandler(); });
        }

        /// <summary>
        /// Also drops the skip handlers of the row's earlier use.
        /// </summary>
        public void SetTimerMode()
        {
            skipHandler = null;
            SetMode(VisitorQuestsViewItemType.Timer);
        }

        public void SetNormalMode(int objectivesCount, int objectivesDone, QuestReward estimatedRewards)
        {
            SetMode(VisitorQuestsViewItemType.Quest);
            genericView.SetText("objectives", objectivesDone + "/" + objectivesCount);
            genericView.SetText("rewardCoins", estimatedRewards.coins.ToString());
            genericView.SetText("rewardExp", estimatedRewards.experience.ToString());
        }

        public void SetNextVisitorMode(int styleLevel)
        {
            SetMode(VisitorQuestsViewItemType.NextVisitor);
            genericView.SetText("nextVisitor", Data.Loc.Get("visitorQuestsNextVisitor", styleLevel));
        }

        private void SetMode(VisitorQuestsViewItemType type)
        {
            _itemType = type;
            genericView.SetActive("visitorName", type == VisitorQuestsViewItemType.Quest);
            genericView.SetActive("objectives", type == VisitorQuestsViewItemType.Quest);
            genericView.SetActive("rewardCoins", type == VisitorQuestsViewItemType.Quest);
            genericView.SetActive("rewardExp", type == VisitorQuestsViewItemType.Quest);
            genericView.SetActive("time", type == VisitorQuestsViewItemType.Timer);
            genericView.SetActive("skipPrice", type == VisitorQuestsViewItemType.Timer);
            genericView.SetActive("btnSkip", type == VisitorQuestsViewItemType.Timer);
            genericView.SetActive("nextVisitor", type == VisitorQuestsViewItemType.NextVisitor);
            if (type != VisitorQuestsViewItemType.Quest)
                selected = false;
        }
    }
}
