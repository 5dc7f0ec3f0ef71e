/*
 * Presents the quests feature. When the bridge subscribes, it builds presenters for visitor
 * quests, daily quests, the daily bonus and the tutorial, and hands the first three back to their
 * logic objects. Awake caches the main camera's controller, which the visitor presenter's
 * SelectVisitorById event later uses to select a character and pan the camera to it. Club-room and
 * visitor-quest lookups are forwarded to the interaction providers and the logic.
 */
using Bridge;
using Data.Quests;
using Logic.Facades;
using Logic.Quests;
using Presentation.Providers;
using View.UI.Quests;
using UnityEngine;
using Presentation.Quests;
using View.Actors;
using View.CameraHelpers;
using View.UI;
using Presentation.Base;
using Data;

namespace Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Quests")]
    [BindBridgeInterface(typeof(LogicQuests))]
    public class PresentationQuests : BasePresentationFacade<LogicQuests>, IQuestsInteractionProvider
    {
        public GameObject tutorialArrowPrefab;
        public GameObject overheadIconArrowPrefab;

        public PresentationQuestsVisitor visitorQuests { get; private set; }
        public PresentationQuestsDaily dailyQuests { get; private set; }
        public PresentationTutorial tutorial { get; private set; }
        public PresentationDailyBonus dailyBonus { get; private set; }

        #region Bridge callbacks

        [BindBridgeSubscribe]
        void Subscribe(LogicQuests questsLogic)
        {
            logic = questsLogic;

            visitorQuests = new PresentationQuestsVisitor(logic.visitorQuests, this);
            visitorQuests.SelectVisitorById += SelectVisitorById;

            dailyQuests = new PresentationQuestsDaily(logic.dailyQuests, this);

            dailyBonus = new PresentationDailyBonus(logic.dailyBonus, this);

            // The tutorial presenter receives both arrow prefabs by reference and, unlike the
            // other three, is not assigned to its logic here.
            tutorial = new PresentationTutorial(logic.tutorial, this, ref tutorialArrowPrefab, ref overheadIconArrowPrefab);

            logic.visitorQuests.presenter = visitorQuests;
            logic.dailyQuests.presenter = dailyQuests;
            logic.dailyBonus.presenter = dailyBonus;
        }

        #endregion
        CameraController camControl;

        void Awake()
        {
            // Needs a main camera carrying a CameraController when this component wakes.
            camControl = Camera.main.GetComponent<CameraController>();
        }

        #region Quest logic

        public View.Rooms.IRoomView GetClubView()
        {
            return clubInteractionProvider.GetRoomOfType(Data.Room.RoomType.Club);
        }

        #endregion

        #region Visitor logic

        private void SelectVisitorById(int id)
        {
            characterInteractionProvider.SelectCharacter(id);
            var actor = characterInteractionProvider.GetCharacterActor(id);
            // A visitor without an actor is still selected, but the camera stays put.
            if (actor != null)
            {
                // Shifts the target by the world offset of the HUD's right focus anchor, so the
                // actor ends up at that point on screen.
                var offset = camControl.GetWorldOffsetForNormalizedScreenPoint(gui.hud.focusPointRight025.anchorMin);
                camControl.AutoMoveTo(actor.position.x + offset.x, actor.position.z + offset.z, null);
            }
        }

        #endregion

        #region IQuestsInteractionProvider interface

        VisitorQuestLogic IQuestsInteractionProvider.GetVisitorQuest(int characterId)
        {
            return logic.GetVisitorQuest(characterId);
        }

        #endregion

    }
}
