/*
 * Drives the daily quest window and its HUD button from a DailyQuestManager. Showing the window
 * runs UpdateContent, which rebuilds one row per quest and then refreshes the selected row's
 * details through OnItemSelected and ShowQuestInfo. Live updates only rewrite cooldown titles and
 * the skip cost, unless the row count no longer matches the quest count. Claim and skip clicks
 * change quest state through the logic and then rebuild the view. The HUD fake storage button is
 * shown for the main quest's claim animation and hidden when that animation ends or the window
 * hides.
 */
using System.Collections;
using UnityEngine;
using Core;
using Data;
using Data.Quests;
using Logic.Quests;
using Presentation.Base;
using View.UI.Base;
using System;
using System.Collections.Generic;
using Core.Assets;
using UnityEngine.UI;
using View;
using View.UI;
using System.Linq;

namespace Presentation.Quests {
    public class PresentationQuestsDaily : BasePresentationNested<DailyQuestManager>
	{
		readonly DailyQuestView	view;
		/// <summary>
		/// Set on each row selection and read by UpdateDynamicValues to keep the skip cost current;
		/// it stays null when the selected item is not a DailyQuestViewItem.
		/// </summary>
		DailyQuestLogic			selectedQuest;

		public PresentationQuestsDaily (DailyQuestManager logic, BasePresentationFacade parentFacade) : base(logic, parentFacade) 
		{
			view = gui.dailyQuests;
			view.OnUpdateContentOnShow_Callback = UpdateContent;
			view.onClaimClickCallback = OnClaimClick;
			view.questsNamesList.OnItemSelected_Callback = OnItemSelected;
			view.onLiveUpdateCallback = UpdateDynamicValues;
			view.onSkipClickCallback += OnSkipClick;
            // The HUD button's enabled state is polled through QuestsIconVisible, and clicks while
            // it is inactive show a timed hint instead.
            gui.hud.btnDailyQuests.CanEnabled_Callback = this.QuestsIconVisible;
            gui.hud.btnDailyQuests.onInactiveClick = ShowDailyBonusHint_;
            view.genericView.SetActiveChildren("objectivesGrid", true);
			view.genericView.SetButtonCallback("dailyBonus", gui.dailyBonus.Show);
			view.genericView.SetButtonCallback("ad", OpenShopAd);

			// Undoes the claim setup from OnClaimClick: the fake storage button is hidden and the
			// present returns to its default parent.
			view.resourcesJumpAnimationFinish.AddListener(() =>
			{
				gui.hud.btnStorageFake.turnOn = false;
				view.SetPresentDefaultParent();
			});

			view.OnHideHandler.AddListener(() => 
			{
				gui.hud.btnStorageFake.turnOn = false;
			});
		}

		/// <summary>
		/// Row i of the view is bound to element i of this list, and each row's idx holds that
		/// position for the click handlers.
		/// </summary>
		private List<DailyQuestLogic> quests 
		{
			get
			{
				return logic.quests;
			}
		}

		/// <summary>
		/// Copies the storage text and fill ratio onto the fake HUD storage button and turns it on,
		/// so the backpack animation has a visible target; the children are found by the names
		/// StorageTxt and StorageBar.
		/// </summary>
		private void UpdateFakeStorageBtn()
		{
			gui.hud.btnStorageFakeGO.transform.FindChild("StorageTxt").GetComponent<Text>().text = this.logic.GetStorageCapacityRatioStr();
			gui.hud.btnStorageFakeGO.transform.FindChild("StorageBar").GetComponent<Slider>().value = this.logic.GetStorageCapacityRatio();
            gui.hud.btnStorageFake.turnOn = true;
        }

        public void OpenShopAd()
        {
            this.parent.shopInteractionProvider.ShowRewardedAd(OnAdsShowFinished);
		}

		public bool IsVideoAdAvailable()
		{
			return this.parent.shopInteractionProvider.IsRewardedVideoAvailable();
		}

		/// <summary>
		/// The reward is confirmed only when the ad reports success and delivers a non-null reward.
		/// </summary>
		private void OnAdsShowFinished(bool result, Cost reward)
		{
			if (result && reward != null)
			{
				this.parent.shopInteractionProvider.ConfirmAdReward(reward);
			}
		}

		/// <summary>
		/// True only when a room is active, that room is the club, the club is not being edited and
		/// logic.IsAvailableByLevel passes.
		/// </summary>
		private bool QuestsIconVisible()
		{
			if (this.parent.clubInteractionProvider.activeRoom == null)
				return false;
			
			bool roomIsClub = this.parent.clubInteractionProvider.activeRoom.roomConductor.roomSetupDataInfo.roomType == Data.Room.RoomType.Club;
			bool clubInEditMode = this.parent.clubInteractionProvider.isInEditMode;

			return roomIsClub && !clubInEditMode && logic.IsAvailableByLevel();
		}

		public void UpdateContent()
		{
			int questsCount = this.quests.Count;

			// With no quests only the HUD counter is cleared, so the HUD button is not turned on
			// and the main quest progress keeps its last value.
			if (questsCount == 0)
			{
				this.gui.hud.dailyQuestCount = 0;
				return;
			}
			
			this.gui.hud.btnDailyQuests.turnOn = true;
			this.gui.hud.dailyQuestCount = logic.NewQuests();

			logic.CheckItemsOrder();

			view.questsNamesList.UpdateItemsCount (questsCount);
			for (int i = 0; i < questsCount; ++i) 
			{
				DailyQuestLogic quest = quests [i];
				DailyQuestViewItem item = gui.dailyQuests.questsNamesList.items[i];
				item.idx = i;

				// Row 0 receives the quest title as a localization key, while the other rows
				// receive it as plain title text.
				if (i == 0)
				{
					item.localizationKey = quest.title;
				}
				else
				{
					item.title = quest.title;
				}

				item.SetState (this.GetViewStateForQuest (quest));
			}

			// A missing selection or a selection on row 0 moves to row 1; this reads items[1], so
			// it needs at least two quests.
			if (gui.dailyQuests.questsNamesList.selectedItem == null ||
				gui.dailyQuests.questsNamesList.selectedItem == gui.dailyQuests.questsNamesList.items [0])
				gui.dailyQuests.questsNamesList.SetSelectedItem (gui.dailyQuests.questsNamesList.items [1], false);

			// When a row is selected, OnItemSelected is called directly so the details panel
			// matches the rebuilt rows.
			if (gui.dailyQuests.questsNamesList.selectedItem == null && gui.dailyQuests.questsNamesList.items.Count > 0) 
			{
				gui.dailyQuests.questsNamesList.SetSelectedItem (gui.dailyQuests.questsNamesList.items [0], false);
			} else 
			{
				OnItemSelected (gui.dailyQuests.questsNamesList.selectedItem);
			}

			// Update main quest progress:
			DailyQuestLogic mainDailyQuest = quests.FirstOrDefault(q => q.dailyQuestType == DailyQuestType.DailyQuest);

			if (mainDailyQuest != null) 
			{
				// Fraction of the main quest done; for example, 3 of 5 iterations gives 0.6.
				float questProgress = (float)mainDailyQuest.iterationsDone / (float)mainDailyQuest.iterationsGoal;
				this.view.SetMainQuestProgress (questProgress);
				this.view.SetPresentIdleState(mainDailyQuest.completed);
			} 
			else 
			{
				Debug.LogError ("Can't find daily quest inn  quests scope and update it state. Update skipped.");
			}
		}

		/// <summary>
		/// The checks run in priority order: any refresh time means Waiting, even for a completed
		/// quest; then Completed; then New or Normal from isNew.
		/// </summary>
		private DailyQuestViewItem.DailyQuestViewItemState GetViewStateForQuest(DailyQuestLogic quest)
		{
			if (!string.IsNullOrEmpty (quest.refreshTime))
				return DailyQuestViewItem.DailyQuestViewItemState.Waiting;

			if (quest.completed)
				return DailyQuestViewItem.DailyQuestViewItemState.Completed;

			return quest.isNew ? DailyQuestViewItem.DailyQuestViewItemState.New : DailyQuestViewItem.DailyQuestViewItemState.Normal;
		}

		private void UpdateDynamicValues() 
		{
			// A count mismatch means the quest list changed since the rows were built, so a full
			// rebuild replaces the cheap refresh.
			if (this.view.questsNamesList.items.Count == this.quests.Count)
			{
				for (int i = 0; i < this.view.questsNamesList.items.Count; ++i)
				{
					DailyQuestLogic quest = quests[i];
					DailyQuestViewItem item = view.questsNamesList.items[i];

					// On each tick, a row whose quest has a timer gets the refresh time as a
					// coloured title, overwriting the title from UpdateContent.
					if (quest.timer != null)
					{
						var newTitle = string.Format("<color=#0178A2FF>{0}</color>", quest.refreshTime);
						
						item.title = newTitle;
					}
				}

				// The skip cost is recomputed from the remaining seconds, truncated to an int, and
				// only for a selected quest that is claimed and still counting down.
				if(selectedQuest != null && selectedQuest.claimed && selectedQuest.timer != null) 
				{
					view.SetSkipCost (DynamicPrice.GetSkipCost ((int)selectedQuest.timer.secondsToFinish));
				}
			}
			else
			{
				this.UpdateContent();
			}
		}

		private void OnItemSelected(UIBaseViewListItem viewItem)
		{
			selectedQuest = null;

			DailyQuestViewItem dailyQuestViewItem = viewItem as DailyQuestViewItem;
			if (dailyQuestViewItem != null)
			{
				var quest = quests [dailyQuestViewItem.idx];
				selectedQuest = quest;

				// A save is requested only while the quest is still marked new; WasSeen is then
				// called, the row state recomputed and the HUD counter refreshed from NewQuests.
				if (quest.isNew)
					this.logic.SaveLazily();
				
				quest.WasSeen();
				dailyQuestViewItem.SetState(this.GetViewStateForQuest(quest));

				view.SetTextDescription(!string.IsNullOrEmpty(quest.refreshTime) ? Loc.Get("dailyQuestCooldownDescription") : quest.subTitle);

				this.gui.hud.dailyQuestCount = this.logic.NewQuests();
				
				if (quest != null) 
				{
					gui.dailyQuests.claimed = quest.claimed;
					this.SetViewTimerIfNeed (quest);

					// Update rewards:
					var rewards = new List<SportQuestRewardViewData> ();

					// The main daily quest shows its reward resource and repair resource icons,
					// and every other type shows coin and experience icons; both read the counts
					// from reward.coins and reward.experience.
					if (quest.dailyQuestType == DailyQuestType.DailyQuest)
					{
						rewards.Add(new SportQuestRewardViewData ()
						{
							icon = Cost.GetSprite(quest.rewardResource),
							countTxt = quest.reward.coins.ToString()
						});

						rewards.Add(new SportQuestRewardViewData ()
						{
							icon = Cost.GetSprite(quest.GetRepairResource()),
							countTxt = quest.reward.experience.ToString()
						});
					}
					else
					{
						rewards.Add(new SportQuestRewardViewData () 
						{
							icon = Cost.GetSpriteCoins(),
							countTxt = quest.reward.coins.ToString()
						});

						rewards.Add(new SportQuestRewardViewData () 
						{ 
							icon = Cost.GetSpriteExp(), 
							countTxt = quest.reward.experience.ToString() 
						});
					}

					view.SetRewards(rewards);
					// Claiming is offered only for a completed quest that has not been claimed
					// yet.
					gui.dailyQuests.canClaim = quest.completed && !quest.claimed;
					ShowQuestInfo(quest);
					// Forced on here and turned off in OnClaimClick after a successful claim.
					view.SetForceShowSkipAnimationState(true);
				} 
				else 
				{
					Debug.LogError ("PresentationQuestsDaily: Can't find quest related to view item");
				}
			}
			else
			{
				gui.dailyQuests.claimed = true;
			}
		}

		/// <summary>
		/// Only claimed quests show a timer; a claimed quest without a timer is logged and gets
		/// none.
		/// </summary>
		private void SetViewTimerIfNeed (DailyQuestLogic quest)
		{
			if (!quest.claimed)
				return;

			if (quest.timer != null) 
			{
				view.SetTimer (quest.timer);
			} 
			else 
			{
				Debug.LogErrorFormat ("DailyQuest: Quest '{0}' is claimed but it's timer is null...", quest.dailyQuestType);
			}
		}

		/// <summary>
		/// The objectives grid is turned on with all its children off, and then only the panel for
		/// the quest's type is enabled. Each panel hides once the quest is claimed, and every type
		/// except Exercise shows attentionIcon in its place. A type missing from the switch throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private void ShowQuestInfo(DailyQuestLogic quest)
		{
			var view = gui.dailyQuests.genericView;

			view.SetActive("objectivesGrid", true);
			view.SetActiveChildren("objectivesGrid", false);

			switch (quest.dailyQuestType)
			{
			case DailyQuestType.Exercise:
				// The exercise icon and tier values index the sprite arrays directly.
				var exerciseIcon = SingletonResource<GUICollections>.instance.exerciseSpritesList.array[quest.exercise.icon];
				var exerciseTier = SingletonResource<GUICollections>.instance.exerciseLevelSpritesList.array[quest.exercise.tier];
				view.SetActive("exercise", !quest.claimed);
				view.SetSprite("exerciseIcon", exerciseIcon);
				view.SetSprite("exerciseTier", exerciseTier);
				view.SetText("exerciseProgress", quest.progress);
				view.SetActive("exerciseCompleted", quest.completed);

				break;
			case DailyQuestType.ExerciseTier:
				var tierTier = SingletonResource<GUICollections>.instance.exerciseLevelSpritesList.array[quest.relatedId];
				view.SetActive("tier", !quest.claimed);
				view.SetActive("attentionIcon", quest.claimed);
				view.SetActive("tierTier", true);
				view.SetSprite("tierTier", tierTier);
				view.SetText("tierProgress", quest.progress);
				view.SetActive("tierCompleted", quest.completed);

				break;
			case DailyQuestType.ExerciseTotal:
				view.SetActive("tier", !quest.claimed);
				view.SetActive("attentionIcon", quest.claimed);
				view.SetActive("tierTier", false);
				view.SetText("tierProgress", quest.progress);
				view.SetActive("tierCompleted", quest.completed);

				break;
			case DailyQuestType.Stats:
				var statIcon = SingletonResource<GUICollections>.instance.stateSpritesList.array[GUICollections.GetIconIdxForExerciseType((ExerciseType)quest.relatedId)];
				view.SetActive("stats", !quest.claimed);
				view.SetActive("attentionIcon", quest.claimed);
				view.SetSprite("statsIcon", statIcon);
				view.SetText("statsProgress", quest.progress);
				view.SetActive("statsCompleted", quest.completed);

				break;
			case DailyQuestType.Equipment:
				view.SetActive("equipment", !quest.claimed);
				view.SetActive("attentionIcon", quest.claimed);
				view.SetText("equipmentProgress", quest.progress);
				view.SetActive("equipmentCompleted", quest.completed);

				var equipmentIcon = SingletonResource<GUICollections>.instance.exerciseSpritesList.array[this.logic.GetFirstExercise(quest.equipment).icon];
				view.SetSprite("equipmentIcon", equipmentIcon);

				break;
			case DailyQuestType.VisitorQuest:
				view.SetActive("visitor", !quest.claimed);
				view.SetActive("attentionIcon", quest.claimed);
				view.SetText("visitorProgress", quest.progress);
				view.SetActive("visitorCompleted", quest.completed);
				break;

			case DailyQuestType.ClaimDailyReward:
				view.SetActive("dailyBonus", !quest.claimed);
				view.SetActive("attentionIcon", quest.claimed);
				view.SetActive("dailyBonusCompleted", quest.completed);

                // The daily bonus button opens the bonus window only while the logic reports a
                // bonus available; otherwise its callback is cleared.
                if (this.logic.IsAvailableDailyBonus())
                    view.SetButtonCallback("dailyBonus", gui.dailyBonus.Show);
                else
					view.SetButtonCallback("dailyBonus", null);
				break;

			case DailyQuestType.VideoAd:
				view.SetActive("ad", !quest.claimed);
				view.SetActive("attentionIcon", quest.claimed);
				view.SetActive("adCompleted", quest.completed);
				// The ad button is clickable only while a rewarded video is available and the
				// quest is not completed.
				view.GetComponent<Button>("ad").interactable = this.IsVideoAdAvailable() && !quest.completed;
				break;

			case DailyQuestType.DailyQuest:
				view.SetActive("dailyQeust", !quest.claimed);
				view.SetActive("attentionIcon", quest.claimed);
				view.SetText("dailyQuestProgress", quest.progress);
				view.SetActive("dailyQuestCompleted", quest.completed);
				break;

			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// SkipQuest decides whether the timer may jump ahead; if it may, the timer is
		/// fast-forwarded one second past its end (for example, 120 seconds left becomes a jump of
		/// 121), and the view is rebuilt either way.
		/// </summary>
		private void OnSkipClick(DailyQuestViewItem item)
		{
			var quest = quests[item.idx];
			bool allowFastForward = this.logic.SkipQuest(quest);

			if (allowFastForward)
				quest.timer.FastForward(quest.timer.secondsToFinish + 1);

			UpdateContent ();
		}

		private void OnClaimClick(DailyQuestViewItem item)
		{
			var quest = quests [item.idx];

			bool questClaimed = false;

			// Nothing happens unless the quest is completed and unclaimed.
			if (quest.completed && !quest.claimed) 
			{
				if (this.logic.CanClaimQuest(quest))
				{
					if (quest.dailyQuestType == DailyQuestType.DailyQuest)
					{
						// For the main daily quest, the present is moved under the GUI root before
						// the window hides, and the fake storage button is shown as the
						// animation's destination.
						this.view.SetPresentParent(this.gui.transform);
						this.view.Hide();

						this.UpdateFakeStorageBtn();

						var storageIconSprite = Cost.GetSprite(quest.GetRepairResource());			
						var rewardSprite = Cost.GetSprite(quest.rewardResource);
						this.view.InitBackPackAnimation(storageIconSprite, rewardSprite, this.gui.hud.btnStorageFakeGO.transform);
					}

					quest.Claim ();
					questClaimed = true;
				}
				else
				{
					// When the logic refuses the claim, the player is warned that storage is full
					// and the quest stays unclaimed.
					this.parent.playerProfileInteractionProvider.WarnStorageIsFull();
				}

				UpdateContent ();
			}

			if (questClaimed)
			{
				// Only a successful claim turns off the forced skip animation state set by
				// OnItemSelected and calls ActivateDelayedSkipShowing.
				view.SetForceShowSkipAnimationState(false);
				view.ActivateDelayedSkipShowing();
			}
		}

		private void ShowDailyBonusHint_()
        {
            gui.hud.StartCoroutine(ShowDailyBonusHint_Coro());
        }

        IEnumerator ShowDailyBonusHint_Coro()
        {
            gui.hud.dailyQuestHint.SetActive(true);
            // The hint coroutine runs on the HUD behaviour and keeps the hint up for five seconds.
            yield return new WaitForSeconds(5);
            gui.hud.dailyQuestHint.SetActive(false);
        }
    }
}
