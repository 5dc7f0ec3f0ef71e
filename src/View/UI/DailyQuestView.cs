/*
 * Runs the daily quest window: a list of quest names led by a fixed main quest item, a rewards
 * list, a claim button, and a skip button with a timer cost view. It also has a present view that
 * plays the backpack opening. Awake builds both lists, registers the main quest item as the list's
 * first separated item, and wires the buttons and the present click. Claim and skip act on
 * whichever listed item is selected, passing it to callbacks the owner assigns. The owner drives
 * the rest through setters, and Update calls the live update callback every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logic.Quests;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using View.UI.Base;
using View.UI.Quests;

namespace View.UI
{
    public class DailyQuestView : UIBaseView
    {
        [HideInInspector] public UIBaseView.OnClaimClick_Delegate onClaimClickCallback;
        [HideInInspector] public UIBaseView.OnClaimClick_Delegate onSkipClickCallback;
        [HideInInspector] public UIBaseView.OnLiveUpdate_Delegate onLiveUpdateCallback;

        public bool canClaim
        {
            set { this.genericView.GetComponent<Button>("BtnClaim").interactable = value; }
        }

        public bool claimed
        {
            set { this.SetClaimed(value); }
        }

        private DailyQuestRewardsList questRewardsList;

        private DailyQuestMainPresentView presentView;
        private Transform presentParentDefault;
        /// <summary>
        /// Forwards the present view's events; valid only after Awake has found presentView.
        /// </summary>
        public UnityEvent resourcesJumpAnimationStart { get { return presentView.resourcesJumpAnimationStart; } }
        public UnityEvent resourcesJumpAnimationFinish { get { return presentView.resourcesJumpAnimationFinish; } }

        public DailyQuestNamesList questsNamesList { get; private set; }

        private void Awake()
        {
            this.questsNamesList =
                UIViewSubListFactory<DailyQuestNamesList, DailyQuestViewItem>
                    .CreateUiList(this.genericView.GetTransform("questNamesRoot"), "UI/ListViewItems/DailyQuestItem");

            // The main quest item becomes separated item 0, which the present click,
            // SetMainQuestProgress and the list indexer rely on.
            this.questsNamesList.AddSeparatedItems(new[]
            {
                this.genericView.GetComponent<DailyQuestViewItem>("mainQuestItem")
            });

            this.questRewardsList =
                UIViewSubListFactory<DailyQuestRewardsList, LaneQuestRewardItem>
                    .CreateUiList(this.genericView.GetTransform("rewardsRoot"), "UI/LaneQuest/QuestRewardItem");

            presentView = genericView.GetComponent<DailyQuestMainPresentView>("presentView");
            // Clicking the present claims the main quest item whatever item is selected.
            presentView.onPresentClicked.AddListener(() => onClaimClickCallback(questsNamesList.separatedItems[0]));

            this.genericView.SetButtonCallback("BtnClaim", this.OnBtnClaimClick);
            this.genericView.SetButtonCallback("btnClose", this.HideByUserClick);
            this.genericView.SetButtonCallback("buySkipButton", this.OnBtnSkipClick);

            // Stored so SetPresentDefaultParent can move the present back after SetPresentParent
            // reparents it.
            presentParentDefault = presentView.transform.parent;
        }

        public void ActivateDelayedSkipShowing()
        {
            var animator = genericView.GetComponent<Animator>("buySkipButton");
            // Does nothing while the button's Animator is not initialized.
            if (!animator.isInitialized) return;
            animator.SetTrigger("animateShowing");
        }

        public void SetForceShowSkipAnimationState(bool isShown)
        {
            var animator = genericView.GetComponent<Animator>("buySkipButton");
            if (!animator.isInitialized) return;
            animator.SetBool("forceShow", isShown);
        }

        private void OnBtnSkipClick()
        {
            // Only the first selected item is passed on; with none selected nothing happens.
            // Selection comes from each item's selectedBack object.
            foreach (DailyQuestViewItem questViewItem in this.questsNamesList.items)
            {
                if (questViewItem.selected)
                {
                    this.onSkipClickCallback(questViewItem);

                    break;
                }
            }
        }

        private void OnBtnClaimClick()
        {
            foreach (DailyQuestViewItem questViewItem in this.questsNamesList.items)
            {
                if (questViewItem.selected)
                {
                    this.onClaimClickCallback(questViewItem);

                    break;
                }
            }
        }

        private void Update()
        {
            if (this.onLiveUpdateCallback != null) this.onLiveUpdateCallback.Invoke();
        }

        /// <summary>
        /// A claimed quest shows the timer cost view and skip button in place of the rewards and
        /// the claim button.
        /// </summary>
        private void SetClaimed(bool value)
        {
            this.genericView.SetActive("costViewSubList", value);
            this.questRewardsList.gameObject.SetActive(!value);

            this.genericView.SetActive("BtnClaim", !value);
            this.genericView.SetActive("buySkipButton", value);
        }

        public void SetRewards(List<SportQuestRewardViewData> rewards)
        {
            // Resizing first makes every index used below exist.
            this.questRewardsList.UpdateItemsCount(rewards.Count);

            for (int i = 0; i < rewards.Count; i++)
            {
                this.questRewardsList[i].SetReward(rewards[i]);
            }
        }

        public void SetTextDescription(string description)
        {
            Debug.LogFormat("DailyQuestView: update quest description to '{0}'", description);

            this.genericView.SetText("questDescription", description);
        }

        public void SetTimer(Core.Timer.TimerFloat timer)
        {
            // The cost sublist is looked up on each call rather than cached.
            this.genericView.GetComponent<CostViewSubList>("costViewSubList").mediator.SetView(timer);
        }

        public void SetSkipCost(int skipCost)
        {
            this.genericView.SetActive("btnSkipFitBucksIcon", skipCost > 0);
            this.genericView.SetActive("btnSkipDesc", skipCost > 0);
            // A cost of zero or less shows Free and hides the fitbucks icon and description.
            this.genericView.SetText("buySkipButtonCostText", skipCost <= 0 ? "Free" : skipCost.ToString());
        }

        public void SetMainQuestProgress(float progress)
        {
            // Requires separated item 0 to be a DailyMainQuestViewItem.
            var item = questsNamesList.separatedItems[0] as DailyMainQuestViewItem;
            item.SetProgress(progress);
        }

        public void SetPresentIdleState(bool isActive)
        {
            presentView.SetIdleState(isActive);
        }

        public void InitBackPackAnimation(Sprite res1Sprite, Sprite res2Sprite, Transform resourcesJumpFinishPoint)
        {
            presentView.StartBackpackOpening(res1Sprite, res2Sprite, resourcesJumpFinishPoint);
        }

        public void SetPresentTapTrigger()
        {
            presentView.SetPresentTapTrigger();
        }

        public void SetPresentParent(Transform parent)
        {
            presentView.transform.SetParent(parent);
        }

        public void SetPresentDefaultParent()
        {
            SetPresentParent(presentParentDefault);
        }
    }
}
