/*
 * Tutorial sequence that leads the player to the decor shop and waits while a decoration is
 * placed. It is needed once the player reaches the lowest level requirement among decor estate
 * types, while the level-up window is hidden and the sequence is not running. Its steps move the
 * camera to the club, point at the shop button and open the decor shop once the shop shows, wait
 * for the shop to hide, then wait for club editing mode to end.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters;
using Core;
using Data;
using Logic.Core;
using Logic.Player;
using Logic.Serialization;
using Presentation.Facades;
using Presentation.Providers;
using UnityEngine;
using UnityEngine.Events;
using View.Rooms;
using View.UI;
using View.UI.Base;

namespace Logic.Quests
{
    public class TutorBuyDecorQuest : TutorSequenceBase
    {
        private readonly UnityEvent isEditingFinished = new SimpleEvent();
        /// <summary>
        /// Non-decor types map to int.MaxValue so they never win the Min. Example: decor at levels
        /// 6 and 9 gives 6. The value is recomputed on every read.
        /// </summary>
        private int decorStartLevel { get { return DataTables.instance.estateTypes.Min(d => d.Value.itemType != Data.Estate.EstateType.Subtype.Decor ? int.MaxValue : d.Value.levelRequirement); } }

        public override bool IsNeeded
        {
            get
            {
                return gameCore.playerProfile.level >= decorStartLevel && 
                    presenter.gui.levelUp.isActiveAndEnabled == false && !IsRunning;
            }
        }
        public override bool NeedBlockGameSave { get { return true;}}
        public override bool NeedBlockHUD { get { return false; } }
        public override bool IsRepeat { get { return false; } }
        
        public TutorBuyDecorQuest(IGameCore gameCore, PresentationTutorial presenter) : base(gameCore, presenter) { }
        public override void Start()
        {
            AddStep()
                .DebugName("Move camera")
                .MoveCamera(() =>
                {
                    var provider = presenter.gameObject.GetComponent<IClubInteractionProvider>();
                    var clubView = provider.GetRoom(gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.Club));

                    // Returns a null target when the club is already the active room.
                    return provider.activeRoom == clubView ? null : clubView.roomObject.transform;
                }, true);
            
            AddStep()
                .DebugName("open shop")
                .ShowTutorialMessage(Data.Loc.Get("decorationsShowMessage"), true)
                .ShowOverheadArrowAt(() => presenter.gui.hud.btnShop.transform, new Vector3(-100f, 200f, 0f))
                .ShowRect(() => presenter.gui.hud.btnShop.transform as RectTransform, true)
                .Do(() => presenter.gui.hud.SetShopNewItems(0))
                .Until(presenter.gui.shopUltimate.OnShowHandler)
                .DoAtFinish(() =>presenter.ShowDecorShop())
                ;

            AddStep()
                .DebugName("wait for shop closed")
                .Until(presenter.gui.shopUltimate.OnHideHandler)
                ;

            // A coroutine polls editing mode and invokes isEditingFinished, which is the event
            // Until waits for. The step is set to break at start when the club is not in editing
            // mode.
            AddStep()
                .DebugName("wait for decor installation finished")
                .Do(() => gameCore.StartCoroutine(WaitForClubEditingFinished(isEditingFinished.Invoke)))
                .Until(isEditingFinished)
                .BreakAtStartIf(() => !presenter.IsClubInEditingMode())
                ;
            
            base.Start();
        }

        /// <summary>
        /// WaitUntil checks once per frame, and action runs once after editing mode is left.
        /// </summary>
        private IEnumerator WaitForClubEditingFinished(System.Action action)
        {
            yield return new WaitUntil(() => !presenter.IsClubInEditingMode());
            
            action();
        }
    }

}
