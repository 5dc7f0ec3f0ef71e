/*
 * Shows one daily quest entry: a title set directly or through a localization key, a selection
 * background, and one status icon out of four. SetState clears every status icon under
 * questStatusesRoot before turning on the one for the new state, and records the state last.
 */
using System;
using UnityEngine;
using View.UI.Base;

namespace View.UI
{
    public class DailyQuestViewItem : UIBaseViewListItem
    {
        public enum DailyQuestViewItemState
        {
            Normal,
            New,
            Waiting,
            Completed
        }

        public string title
        {
            set { this.genericView.SetText("questTitle", value); }
        }

        public string localizationKey
        {
            set { this.genericView.GetComponent<LocalizationHelper>("questTitle").localizationKeyString = value; }
        }

        public DailyQuestViewItemState state { get; protected set; }

        [HideInInspector]
        public override bool selected
        {
            // Selection has no separate field; it is read from and written to the selectedBack
            // object's active flag.
            get { return this.genericView.GetTransform("selectedBack").gameObject.activeSelf; }
            set { this.genericView.SetActive("selectedBack", value); }
        }

        public virtual void SetState(DailyQuestViewItemState newState)
        {
            // Clearing all children first keeps the previous state's icon from staying on.
            this.genericView.SetActiveChildren("questStatusesRoot", false);

            switch (newState)
            {
                case DailyQuestViewItemState.Normal:
                    this.genericView.SetActive("normalQuestStateIcon", true);

                    break;

                case DailyQuestViewItemState.New:
                    this.genericView.SetActive("newQuestStateIcon", true);

                    break;

                case DailyQuestViewItemState.Waiting:
                    this.genericView.SetActive("waitingQuestStateIcon", true);

                    break;

                case DailyQuestViewItemState.Completed:
                    this.genericView.SetActive("completedQuestStateIcon", true);

                    break;

                default:
                    throw new ArgumentOutOfRangeException("newState", newState, null);
            }

            // Set after the switch, so an undefined value throws and leaves state unchanged,
            // though the icons have already been cleared.
            this.state = newState;
        }
    }
}
