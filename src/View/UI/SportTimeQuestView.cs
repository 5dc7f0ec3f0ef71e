/*
 * Shows one of two panels of the time quest window, chosen by SetQuestInfo: the quest panel with
 * objectives, rewards and the claim and help buttons, or the waiting panel with a countdown and a
 * skip price. Awake binds the three buttons to their events once. SetQuestInfo keeps the given
 * timer only while waiting. Update polls that shared timer each frame and refreshes the countdown
 * until it reaches zero, then clears the timer and raises onTimerFinished.
 */
using System;
using Core;
using Logic.Facades;
using UnityEngine;
using UnityEngine.UI;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Time quest window: the quest's objectives and rewards with help and claim buttons; after a
    /// claim, the time until the next quest and a button to skip it for bucks. When that time runs
    /// out onTimerFinished is raised.
    /// </summary>
    public class SportTimeQuestView : UIBaseView
    {
        public event Action onHelpButtonPressed;
        public event Action onClaimButtonPressed;
        public event Action onTimerFinished;
        public event Action onSkipWaitingForNewQuest;

        private LaneQuestObjectivesList _objectives;
        private UIViewSubList<LaneQuestRewardItem> _rewards;
        /// <summary>
        /// Null whenever the window is not waiting for a new quest; Update then does nothing.
        /// </summary>
        private Core.Timer.TimerFloat newQuestTimer;

        private LaneQuestObjectivesList objectives
        {
            get
            {
                // Created on first use under the quest panel's "objectives" part, with no row
                // prefab.
                if (_objectives == null)
                    _objectives = UIViewSubListFactory<LaneQuestObjectivesList, LaneQuestObjectiveItem>.CreateUiList(questPanel.GetTransform("objectives"), (GameObject)null);
                return _objectives;
            }
        }

        private UIViewSubList<LaneQuestRewardItem> rewards
        {
            get
            {
                if (_rewards == null)
                    _rewards = UIViewSubListFactory<UIViewSubList<LaneQuestRewardItem>, LaneQuestRewardItem>.CreateUiList(questPanel.GetTransform("rewards"), (GameObject)null);
                return _rewards;
            }
        }

        private UIGenericView questPanel
        {
            get { return genericView.GetComponent<UIGenericView>("quest"); }
        }

        private UIGenericView waitingPanel
        {
            get { return genericView.GetComponent<UIGenericView>("waitingForNewQuest"); }
        }

        private void Awake()
        {
            BindCloseButton();
            // The lambdas check for subscribers at press time, so a press with none does nothing
            // and handlers added later still fire.
            questPanel.SetButtonCallback("btnHelp", () => { if (onHelpButtonPressed != null) onHelpButtonPressed(); });
            questPanel.SetButtonCallback("btnClaim", () => { if (onClaimButtonPressed != null) onClaimButtonPressed(); });
            waitingPanel.SetButtonCallback("btnSkip", () => { if (onSkipWaitingForNewQuest != null) onSkipWaitingForNewQuest(); });
            // Kept hidden until SetQuestInfo reports waiting.
            waitingPanel.gameObject.SetActive(false);
        }

        private void Update()
        {
            if (newQuestTimer == null)
                return;

            if (newQuestTimer.secondsToFinish > 0f)
            {
                ShowTimeLeft();
                return;
            }

            // Cleared before the event is raised, so the event fires once per timer. A handler
            // that calls SetQuestInfo with a new timer keeps that timer.
            newQuestTimer = null;
            if (onTimerFinished != null)
                onTimerFinished();
        }

        public void SetQuestInfo(SportTimeQuestInfoViewData info)
        {
            bool waiting = info.isWaitingForNewQuest;
            // Outside waiting the timer is dropped, which stops Update's countdown.
            newQuestTimer = waiting ? info.newQuestTimer : null;

            questPanel.gameObject.SetActive(!waiting);
            waitingPanel.gameObject.SetActive(waiting);
            if (waiting)
            {
                // Filled at once so the panel shows the right time before the first Update.
                // Objectives and rewards are left untouched while waiting.
                ShowTimeLeft();
                return;
            }

            objectives.SetObjectives(info);
            // Resizes the list first so that rewards[i] exists for every reward index.
            rewards.UpdateItemsCount(info.rewards.Length);
            for (int i = 0; i < info.rewards.Length; i++)
                rewards[i].SetReward(info, i);

            questPanel.SetActive("btnClaim", !info.isQuestClaimed);
            // Once the quest is claimed, the claim and help buttons are hidden. Before that, the
            // claim button stays visible but can only be pressed when the quest is completed.
            questPanel.GetComponent<Button>("btnClaim").interactable = info.isQuestCompleted;
            questPanel.SetActive("btnHelp", !info.isQuestClaimed);
        }

        private void ShowTimeLeft()
        {
            // Rounds up so the last fraction still counts as a second. For example, 0.3 s shows as
            // 1 second, and 59.2 s shows as 60 seconds and is priced as 60.
            int seconds = Mathf.CeilToInt(newQuestTimer.secondsToFinish);
            waitingPanel.SetText("newQuestTime", PrintHelper.GetTimeString(TimeSpan.FromSeconds(seconds)));
            waitingPanel.SetText("skipPrice", DynamicPrice.GetSkipCost(seconds).ToString());
        }
    }
}
