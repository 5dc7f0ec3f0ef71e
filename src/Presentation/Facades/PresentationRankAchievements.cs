/*
 * Drives the rank achievements window and its HUD button from the bridged logic facade. Subscribe
 * and Awake wire callbacks, and Start locates the sport club room, whose expand icons UpdateView
 * needs. Opening from the HUD pans the camera to the HQ while windows are frozen. Each time the
 * view shows, UpdateView rebuilds one row per task, and a coroutine then centres the first
 * completed but unclaimed row at end of frame. UpdateBtn and UpdateBtnCounterOnly recount
 * claimable tasks for the HUD badge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bridge;
using Core.EventSystem;
using Data;
using Logic.Facades;
using View.CameraHelpers;
using View.Rooms.LinearExpandRoom;
using View.UI;
using View.UI.Base;
using Logic;

namespace Presentation.Facades
{
    [BindBridgeInterface(typeof(LogicRankAchievements))]
    public class PresentationRankAchievements : Base.BasePresentationFacade<LogicRankAchievements> 
    {
        /// <summary>
        /// Window whose list rows are rebuilt from logic.tasks.
        /// </summary>
        RankAchievementsView view;
        /// <summary>
        /// Source of per-room icons for OpenSportRoom tasks. It is assigned in Start, so UpdateView
        /// must not run before Start.
        /// </summary>
        LinearExpandRoomView sportRoom;
        /// <summary>
        /// Makes UglyHackFixLayout run only on the first UpdateView.
        /// </summary>
        bool firstLaunch = true;
        /// <summary>
        /// Row of the first task that is completed but not claimed. UpdateView resets it and
        /// CenterOnUnclaimed reads it.
        /// </summary>
        RectTransform firstUnclaimedItem = null;

        [BindBridgeSubscribe]
        void Subscribe(LogicRankAchievements logic)
        {
            // The base facade's logic field is only set here, so every other method depends on
            // this bridge subscription having run.
            this.logic = logic;

            // The level-up window's claim button goes straight to logic, with no presentation step
            // in between.
            gui.rankLvlUp.OnClaim = logic.OnClaimLevelUp;
            gui.hud.btnAchievementsEnabler.CanVisible_Callback = logic.isVisibleBtnHUD;
        }
         
        void Awake()
        {                                      
                 
            // The HUD achievements button does not open the view directly. It routes through the
            // camera transition to the HQ.
            gui.hud.OnShowAchievements = MoveToHQandShowView; 
            
            view = gui.rankAchievements;
            // The view calls back on each show, so its content is rebuilt every time it opens.
            view.OnUpdateContentOnShow_Callback = ShowUpdateView;
        }

        void Start()
        {
            UpdateBtn();
            // Subscribed with += and removed in OnDestroy. The HQ achievements click is a plain
            // assignment.
            gui.hq.onShowByCityClick += OnShowByCityClickHQ;
            gui.hq.onAchievementsClick = view.Show;

            var clubbase = GetComponent<PresentationClubBase>();            
            // Looks the room up by the name "SportClub". This throws if no such room is registered
            // or it lacks a LinearExpandRoomView.
            sportRoom = clubbase.GetRoom("SportClub").roomConductor.gameObject.GetComponent<LinearExpandRoomView>();
        }
        public void OnDestroy()
        {
            gui.hq.onShowByCityClick -= OnShowByCityClickHQ;
        }

        void OnShowByCityClickHQ()
        {
            // Clicking the HQ in the city does nothing while any tutorial runs.
            if(!logic.isAnyTutorialRunning)
                gui.hq.Show();
        }

		public void UpdateIfVisible()
		{
			// Refreshes only an open window. A hidden one is rebuilt by ShowUpdateView on its next
			// show.
			if (view.isVisible)
				UpdateView ();
				
		}

        void MoveToHQandShowView()
        {
            // Without an HQ object there is no camera target, so the view is shown in place and an
            // error is logged.
            if (view.hq != null)
            {
                view.Show();
                // Windows stay frozen until OnCameraStopMovement, which unfreezes them whether or
                // not the move succeeded.
                gui.windows.freeze = true;
                TransitionCameraTo( view.hq.transform.position, OnCameraStopMovement);     
            }
            else
            {
                Debug.LogError("PresentationRankAchievements view.hq = null");
                view.Show();
            }
        }

        void OnCameraStopMovement(bool success)
        {
            if (success)
            {
            }
            gui.windows.freeze = false;
        }


        // UI        


        void ShowUpdateView()
        {
            UpdateView();
            // Centring waits a frame so the rows just written by UpdateView are laid out first.
            StartCoroutine (CenterOnUnclaimed ());
        }

        IEnumerator CenterOnUnclaimed()
        {
            yield return new WaitForEndOfFrame ();
            if( firstUnclaimedItem != null )
                view.CenterScrollToItem( firstUnclaimedItem );
        }

        void UpdateView()
        {
            if (firstLaunch)
            {
                // Deferred to end of frame so it runs after the first layout pass of the freshly
                // filled list.
                StartCoroutine(UglyHackFixLayout());
                firstLaunch = false;
            }

            var tasks = logic.tasks;
            // Resizes the list to the task count, so viewItems[i] below matches tasks[i] one to
            // one.
            view.list.UpdateItemsCount(tasks.Count);

            var viewItems = view.list.items;
            view.completedRatio = logic.completedRatio;
            view.rankName = logic.rankName;
            var icons = Core.Assets.SingletonResource<GUICollections>.instance.rankAchievementIconList.items;
            Sprite[] expandIcons = sportRoom.expandAvailableIcons;

            firstUnclaimedItem = null;
            for (int i = 0; i < tasks.Count; ++i)
            {
                LogicRankAchievementsTask logicItem = tasks[i];
                RankAchievementsViewListItem viewItem = viewItems[i];

                viewItem.idx = i;
                viewItem.title = logicItem.title;
                viewItem.subTitle = logicItem.subTitle;

                viewItem.hint.title = logicItem.hintTitle;
                viewItem.hint.desc = logicItem.hintDesc;

                if (logicItem.type == RankAchievementType.OpenSportRoom)
                {
                    // OpenSportRoom icons come from the sport room and are indexed by goal minus
                    // one. For example, goal 3 uses expandIcons[2], and a goal beyond the icon
                    // array gets no icon.
                    int roomidx = logicItem.data.task.goal - 1;
                    if (roomidx < expandIcons.Length)
                        viewItem.icon = expandIcons [roomidx];
                    else
                        viewItem.icon = null;
                }
                else if ((int)logicItem.type < icons.Length)
                    viewItem.icon = icons[(int)logicItem.type].sprite;
                else
                    viewItem.icon = null;
                viewItem.reward = logicItem.reward;

                // A row has three states: unclaimed (progress, plus a claim button once
                // completed), completed and claimed (completed marker), or claimed but not
                // completed.
                if (!logicItem.claimed)
                {
                    viewItem.claimOn = false;
                    viewItem.progressOn = true;
                    viewItem.completedOn = false;

                    viewItem.steps = logicItem.steps;
                    viewItem.progress = logicItem.progress;
                    // Overrides the false set three lines up, so the claim button shows only for
                    // completed tasks.
                    viewItem.claimOn = logicItem.completed;
                    viewItem.OnClaim_Callback = logic.OnClaim;

                    // Only the first such row is kept, in task order.
                    if (firstUnclaimedItem == null && logicItem.completed )
                    {
                        firstUnclaimedItem = viewItem.transform as RectTransform;
                    }
                }
                else if (logicItem.completedAndClaimed)
                {
                    viewItem.claimOn = false;
                    viewItem.progressOn = false;
                    viewItem.completedOn = true;
                }
                else
                {
                    // Such a row is drawn as completed, and logic.FakeCompleteTask(i) is called
                    // for that task index.
                    Debug.LogError("IMPOSIBRU: Achievement item claimed but not completed");
                    viewItem.claimOn = false;
                    viewItem.progressOn = false;
                    viewItem.completedOn = true;
                    logic.FakeCompleteTask(i);
                }                
            }            
            // Keeps the HUD badge in step with the claim states just shown.
            UpdateBtn();
        }

        IEnumerator UglyHackFixLayout()
        {
            yield return new WaitForEndOfFrame();
            view.UglyHackFixLayout();
        }

        public void UpdateBtn()
        {
			// Counts claimable tasks. For example, two tasks that are completed but unclaimed give
			// a badge of 2 and turn the button on.
			int to_claim = logic.tasks.Count( t => t.completed && !t.claimed );

			gui.hud.btnAchievCounter = to_claim;
			gui.hud.btnAchievementsEnabler.turnOn = to_claim > 0;

            // Recounts the same value and also sets the badge's own visibility flag.
            UpdateBtnCounterOnly();
        }

        public void UpdateBtnCounterOnly()
        {
            int to_claim = logic.tasks.Count(t => t.completed && !t.claimed);

            gui.hud.btnAchievCounter = to_claim;
            gui.hud.btnAchievCounterOn = to_claim > 0;
        }

        public void RankLevelUp(int reward, int rank)
        {
			// The window is shown before its reward and rank are set.
			gui.rankLvlUp.Show ();
			gui.rankLvlUp.reward = reward;
			gui.rankLvlUp.rank = rank;
        }
	}
}
