/*
 * Fills the lane quest window and reports player actions back through events. The quest tabs, the
 * selected quest's objectives and its rewards are three lists, each made on first use under a
 * named child and with no prefab. SetQuestNames builds the tabs; SetQuestComplete and
 * SetSelectedQuest only work on tabs that already exist, so they come after it. SetQuestInfo fills
 * the panel for the chosen quest and picks which action buttons show from its claimed and cooldown
 * flags. A tab tap comes back as onQuestSelected with that tab's index.
 */
using System;
using Data;
using Logic.Facades;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Lane quest board window: a tab per quest of the current round, the selected quest's
    /// objectives and rewards, the agent's bubble, the round's progress and the reward for the
    /// whole round. Buttons: help (adds a needed sportsman), buy-complete, claim, skip cooldown.
    /// </summary>
    public class SportLaneQuestView : UIBaseView
    {
        /// <summary>
        /// Raised with the idx of the tapped tab, which SetQuestNames sets to the tab's position in
        /// the names array.
        /// </summary>
        public event Action<int> onQuestSelected;
        public event Action onHelpButtonPressed;
        public event Action onBuyCompleteButtonPressed;
        public event Action onClaimButtonPressed;

        public UnityEvent onSkipCooldown = new UnityEvent();

        private LaneQuestNamesList _questNames;
        private LaneQuestObjectivesList _objectives;
        private UIViewSubList<LaneQuestRewardItem> _rewards;

        public float progress
        {
            set { genericView.GetComponent<Slider>("progressBar").value = value; }
        }

        public bool progressOn
        {
            set { genericView.SetActive("progressBar", value); }
        }

        public Cost sequenceReward
        {
            set { genericView.GetComponent<CostViewSubList>("sequenceReward").mediator.SetView(value, null); }
        }

        public bool sequenceRewardOn
        {
            set { genericView.SetActive("sequenceReward", value); }
        }

        public CanvasGroup sequenceRewardCanvas
        {
            // Lets callers fade the round reward. It is found on the same child that
            // sequenceRewardOn shows and hides.
            get { return genericView.GetComponent<CanvasGroup>("sequenceReward"); }
        }

        /// <summary>
        /// World position the round reward flies from.
        /// </summary>
        public Vector2 sequenceRewardPos
        {
            get
            {
                // z is dropped to make a 2D point, so (120, 45, 10) becomes (120, 45).
                Vector3 position = genericView.GetTransform("sequenceReward").position;
                return new Vector2(position.x, position.y);
            }
        }

        private LaneQuestNamesList questNames
        {
            get
            {
                if (_questNames == null)
                {
                    // The cast fixes the parameter type that the null prefab is passed as.
                    _questNames = UIViewSubListFactory<LaneQuestNamesList, LaneQuestNameItem>.CreateUiList(genericView.GetTransform("questNames"), (GameObject)null);
                    // Subscribed once, when the list is made, so taps keep being forwarded however
                    // often the tabs are resized. A null item, or no listener, drops the tap.
                    _questNames.OnItemSelected_Callback += item =>
                    {
                        if (item != null && onQuestSelected != null)
                            onQuestSelected(item.idx);
                    };
                }
                return _questNames;
            }
        }

        private LaneQuestObjectivesList objectives
        {
            get
            {
                if (_objectives == null)
                    _objectives = UIViewSubListFactory<LaneQuestObjectivesList, LaneQuestObjectiveItem>.CreateUiList(genericView.GetTransform("objectives"), (GameObject)null);
                return _objectives;
            }
        }

        private UIViewSubList<LaneQuestRewardItem> rewards
        {
            get
            {
                if (_rewards == null)
                    _rewards = UIViewSubListFactory<UIViewSubList<LaneQuestRewardItem>, LaneQuestRewardItem>.CreateUiList(genericView.GetTransform("rewards"), (GameObject)null);
                return _rewards;
            }
        }

        private void Awake()
        {
            BindCloseButton();
            genericView.SetButtonCallback("btnHelp", () => { if (onHelpButtonPressed != null) onHelpButtonPressed(); });
            genericView.SetButtonCallback("btnBuyComplete", () => { if (onBuyCompleteButtonPressed != null) onBuyCompleteButtonPressed(); });
            genericView.SetButtonCallback("btnClaim", () => { if (onClaimButtonPressed != null) onClaimButtonPressed(); });
            genericView.SetButtonCallback("btnSkipCooldown", () => onSkipCooldown.Invoke());
        }

        public void SetQuestNames(string[] names, int selectedIndex)
        {
            genericView.SetActive("questNames", true);
            // The tab count is set to names.Length before filling, so questNames[i] below stays in
            // range.
            questNames.UpdateItemsCount(names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                LaneQuestNameItem item = questNames[i];
                item.idx = i;
                item.questName = names[i];
                // Every tab comes out Selected or Active, which clears any Inactive state. Three
                // names with selectedIndex 1 give Active, Selected, Active. An out-of-range
                // selectedIndex leaves no tab selected.
                item.panelState = i == selectedIndex ? LaneQuestNameItem.PanelState.Selected : LaneQuestNameItem.PanelState.Active;
            }
        }

        public void HideQuestNames()
        {
            genericView.SetActive("questNames", false);
        }

        public void SetQuestComplete(LaneQuestNameItem.QuestState[] states)
        {
            // Runs only as far as both lengths reach: 5 states over 3 tabs set tabs 0 to 2 and
            // ignore the rest.
            for (int i = 0; i < states.Length && i < questNames.items.Count; i++)
                questNames[i].questState = states[i];
        }

        /// <summary>
        /// Takes a tab that exists and is not switched off; false leaves the tabs as they were.
        /// </summary>
        public bool SetSelectedQuest(int index)
        {
            // An index out of range, or on an Inactive tab, returns false before any tab changes.
            if (index < 0 || index >= questNames.items.Count || questNames[index].panelState == LaneQuestNameItem.PanelState.Inactive)
                return false;

            for (int i = 0; i < questNames.items.Count; i++)
            {
                // Inactive tabs are skipped, so selecting another tab never reactivates them. Tabs
                // Active, Inactive, Selected with index 0 become Selected, Inactive, Active.
                if (questNames[i].panelState != LaneQuestNameItem.PanelState.Inactive)
                    questNames[i].panelState = i == index ? LaneQuestNameItem.PanelState.Selected : LaneQuestNameItem.PanelState.Active;
            }
            return true;
        }

        public void SetQuestInfo(SportLaneQuestInfoViewData info)
        {
            objectives.SetObjectives(info);

            // The rewards list is sized to info.rewards first; then each row reads its own entry
            // by index from the whole info.
            rewards.UpdateItemsCount(info.rewards.Length);
            for (int i = 0; i < info.rewards.Length; i++)
                rewards[i].SetReward(info, i);

            genericView.SetText("bubbleText", info.bubbleText);
            // Claim and buy-complete share one condition: they show only when the quest is neither
            // claimed nor cooling down.
            genericView.SetActive("btnClaim", !info.isQuestClaimed && !info.isCooldown);
            genericView.SetActive("btnBuyComplete", !info.isQuestClaimed && !info.isCooldown);
            // Skip-cooldown depends on the cooldown flag alone, so a claimed quest in cooldown
            // shows it next to claimedIcon.
            genericView.SetActive("btnSkipCooldown", info.isCooldown);
            // Interactable is set even while the button is hidden, so it is already right when the
            // button shows again.
            genericView.GetComponent<Button>("btnBuyComplete").interactable = info.isBuyButtonInteractable;
            genericView.SetActive("claimedIcon", info.isQuestClaimed);
        }
    }
}
