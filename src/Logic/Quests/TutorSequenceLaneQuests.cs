using Data;
using Data.Room;
using Logic.Core;
using Presentation.Facades;
using Presentation.Providers;
using UnityEngine;

namespace Logic.Quests
{
    /// <summary>
    /// Introduces the sport events once the sport club is open: puts up the lane's tutorial quest,
    /// shows the board and waits for the player to open it.
    /// </summary>
    public class TutorSequenceLaneQuests : TutorSequenceBase
    {
        static readonly string boardTag = "SportLaneQuestBoard";

        public TutorSequenceLaneQuests(IGameCore gameCore, PresentationTutorial presenter) : base(gameCore, presenter) { }

        /// <summary>
        /// While the lane still holds its tutorial quest and the sport club is open and visited (the
        /// active room), with no level-up window in the way.
        /// </summary>
        public override bool IsNeeded
        {
            get
            {
                return !IsRunning && gameCore.sportLaneQuest != null && gameCore.sportLaneQuest.canUseMyFeature &&
                    gameCore.sportLaneQuest.isTutorialQuest && presenter.gui.levelUp.isActiveAndEnabled == false && IsInSportClub();
            }
        }

        bool IsInSportClub()
        {
            var room = presenter.gameObject.GetComponent<IClubInteractionProvider>().activeRoom;
            return room != null && room.roomConductor.roomSetupDataInfo.roomType == RoomType.SportClub;
        }

        public override bool NeedBlockGameSave { get { return false; } }
        public override bool NeedBlockHUD { get { return false; } }
        public override bool IsRepeat { get { return false; } }

        public override void Start()
        {
            AddStep()
                .DebugName("lane tutorial quest")
                .Do(() => gameCore.sportLaneQuest.StartTutorQuest())
                .MoveCamera(FindBoard, true)
                .ShowTutorialMessage(Loc.Get("laneQuestTutorialHeader"), Loc.Get("laneQuestTutorialMessage"));

            AddStep()
                .DebugName("open lane quests board")
                .ShowOverheadArrowAt(FindBoard, new Vector3(0f, 3f, 0f))
                .Until(presenter.gui.sportLaneQuest.OnShowHandler)
                .BreakAtStartIf(() => presenter.gui.sportLaneQuest.isVisible);

            base.Start();
        }

        static Transform FindBoard()
        {
            GameObject board = GameObject.FindGameObjectWithTag(boardTag);
            return board != null ? board.transform : null;
        }
    }
}
