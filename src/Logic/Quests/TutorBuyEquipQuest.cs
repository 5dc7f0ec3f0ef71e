/*
 * Tutorial sequence that walks the player through buying equipment in the shop and then placing
 * it. It is needed from level 4 while the club room is still at its initial size, the level-up
 * window is hidden and the sequence is not running. Its steps show a message over the club, point
 * at the shop button with the camera locked and open the item shop, highlight the shop entry at
 * list index 2 and wait for a click on it, then wait for club editing mode to end. Analytics
 * tutorial steps 9, 10 and 11 are sent along the way.
 */
using Core;
using Data;
using Logic.Core;
using Logic.Player;
using Presentation.Facades;
using Presentation.Providers;
using UnityEngine;
using UnityEngine.Events;
using View.UI;
using View.UI.Base;

namespace Logic.Quests
{
    public class TutorBuyEquipQuest : TutorSequenceBase
    {
        private readonly UnityEvent itemBuyed = new SimpleEvent();
        private readonly UnityEvent isEditingFinished = new SimpleEvent();

        public override bool IsNeeded
        {
            get
            {
                // All three conditions must hold. The room-size check means a club that has
                // already been enlarged never gets this tutorial.
                return gameCore.playerProfile.level >= 4 && presenter.gui.levelUp.isActiveAndEnabled == false && !IsRunning &&
                      gameCore.roomManager.IsRoomAtInitialSize(gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.Club))
                      ;
            }
        }

        //don't remove it!
        public override bool NeedBlockGameSave { get { return true;}}
        public override bool NeedBlockHUD { get { return false; } }
        public override bool IsRepeat { get { return false; } } 

        public TutorBuyEquipQuest(IGameCore gameCore, PresentationTutorial presenter) : base(gameCore, presenter) { }
        public override void Start()
        {
            AddStep()
                .DebugName("show message")
                .MoveCamera(() =>
                    {
                        var provider = presenter.gameObject.GetComponent<IClubInteractionProvider>();
                        var clubView = provider.GetRoom(gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.Club));

                        // Returns a null target when the club is already the active room.
                        return provider.activeRoom == clubView ? null : clubView.roomObject.transform;
                    }, true)
                    .ShowTutorialMessage(Data.Loc.Get("newEquipmentShowHeader"), Data.Loc.Get("newEquipmentShowMessage"))
                    ;

            // The camera is locked for this step, so the player cannot wander off while the shop
            // button is highlighted.
            AddStep()
                .DebugName("open shop")
                .ShowOverheadArrowAt(() => presenter.gui.hud.btnShop.transform, new Vector3(-100f, 200f, 0f))
                .ShowRect(() => presenter.gui.hud.btnShop.transform as RectTransform, true)
                .LockCameraForStep()
                .Do(() => presenter.gui.hud.SetShopNewItems(0))
                .Until(presenter.gui.shopUltimate.OnShowHandler)
                .DoAtFinish(() => 
                    {
                        presenter.ShowItemShop();
                        PersistentCore.instance.analytics.TutorialStep(9);//analytics
                    });

            // The highlight, the arrow and the click handler all use list index 2, so they all
            // refer to the same shop entry. Scrolling stays locked for the whole step and is
            // unlocked when it finishes.
            AddStep()
                .DebugName("buy")
                    .ShowRect(() => presenter.gui.shopUltimate.list[2].transform as RectTransform, true)
                    .ShowOverheadArrowAt(() => presenter.gui.shopUltimate.list[2].transform, new Vector3(50f, -190f, 0f))
                    .Do(() =>
                    {
                        presenter.gui.shopUltimate.list[2].OnClickCallback += OnBuyItem;
                    })
                    .Do(() =>
                    {
                        presenter.gui.shopUltimate.LockItemsScrolling(true);
                    })
                    .Until(itemBuyed)
                    .DoAtFinish(() =>
                    {
                        // Removing the handler at finish means later clicks on that entry no
                        // longer advance the tutorial.
                        presenter.gui.shopUltimate.list[2].OnClickCallback -= OnBuyItem;
                        PersistentCore.instance.analytics.TutorialStep(10);//analytics
                    })
                    .DoAtFinish(() =>
                    {
                        presenter.gui.shopUltimate.LockItemsScrolling(false);
                    })
                    ;
            
            // The coroutine invokes isEditingFinished once editing mode ends, and Until waits for
            // that event. The step is set to break at start when the club is not in editing mode.
            AddStep()
                .DebugName("wait for decor installation finished")
                      .Do(() => gameCore.StartCoroutine(WaitForClubEditingFinished(isEditingFinished.Invoke)))
                      .Until(isEditingFinished)
                        .DoAtFinish(() => PersistentCore.instance.analytics.TutorialStep(11))//analytics
                      .BreakAtStartIf(() => !presenter.IsClubInEditingMode())
                      ;
            
            base.Start();
        }

            
        /// <summary>
        /// Any click on the watched entry counts as the purchase; the clicked item is not checked.
        /// </summary>
        private void OnBuyItem(UIBaseViewListItem item)
        {
            itemBuyed.Invoke();
        }

        /// <summary>
        /// Polls once per frame until editing mode is left, then calls action once.
        /// </summary>
        private System.Collections.IEnumerator WaitForClubEditingFinished(System.Action action)
        {
            yield return new WaitUntil(() => !presenter.IsClubInEditingMode());
            
            action();
        }
    }
}
