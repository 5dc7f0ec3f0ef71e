using System;
using Logic.Quests;
using Presentation.Base;
using UnityEngine;
using UnityEngine.Events;
using View.CameraHelpers;
using View.UI;

namespace Presentation.Facades
{
    /// <summary>
    /// Shows the tutorial steps: the hint and modal messages of TutorialMsgView, the shadow with a
    /// hole over a target, pointing arrows and camera moves; it also opens the shop tabs the
    /// tutorials ask for. Built by PresentationQuests, it hands itself to the tutorial manager.
    /// </summary>
    public class PresentationTutorial : BasePresentationNested<TutorManager>
    {
        readonly GameObject tutorialArrowPrefab;
        readonly GameObject overheadIconArrowPrefab;

        GameObject arrowInstance;

        public PresentationTutorial(TutorManager logic, BasePresentationFacade parentFacade, ref GameObject tutorialArrowPrefab, ref GameObject overheadIconArrowPrefab)
            : base(logic, parentFacade)
        {
            this.tutorialArrowPrefab = tutorialArrowPrefab;
            this.overheadIconArrowPrefab = overheadIconArrowPrefab;

            logic.presenter = this;
        }

        /// <summary>
        /// The presentation object, where the tutorials find the other presenters' providers.
        /// </summary>
        public GameObject gameObject
        {
            get { return parent.gameObject; }
        }

        TutorialMsgView msgView
        {
            get { return gui.tutorialMsg; }
        }

        /// <summary>
        /// Raised when the player closes the modal tutorial message.
        /// </summary>
        public UnityEvent onTutorialMessageClosed
        {
            get { return msgView.onHideHandler; }
        }

        public bool IsClubInEditingMode()
        {
            return parent.clubInteractionProvider.isInEditMode;
        }

        /// <summary>
        /// Switches the open shop to its decor tab.
        /// </summary>
        public void ShowDecorShop()
        {
            parent.GetComponent<PresentationUltimateShop>().ShowDecor();
        }

        /// <summary>
        /// Switches the open shop to its equipment tab.
        /// </summary>
        public void ShowItemShop()
        {
            parent.GetComponent<PresentationUltimateShop>().ShowEquip();
        }

        /// <summary>
        /// A modal message with a title; closing it raises onTutorialMessageClosed.
        /// </summary>
        public void ShowTutorialMessage(string title, string message)
        {
            ShowOverlay();
            msgView.ShowModalMessage(title, message);
        }

        /// <summary>
        /// A side hint that leaves the game playable, anchored left or right.
        /// </summary>
        public void ShowTutorialMessage(string message, bool anchoredAtLeftSide)
        {
            ShowOverlay();
            msgView.ShowTextHint(message, anchoredAtLeftSide);
        }

        public void HideTutorialMessage()
        {
            msgView.HideTextHint();
        }

        /// <summary>
        /// Frames a UI element with a hole in the shadow; without the shadow only the frame shows.
        /// </summary>
        public void ShowRect(RectTransform target, bool isShadowVisible)
        {
            if (target == null)
            {
                Debug.LogWarning("PresentationTutorial.ShowRect: no target.");
                return;
            }

            ShowOverlay();
            msgView.ShowRectAt(target, isShadowVisible);
        }

        public void HideRect()
        {
            msgView.HideRect();
        }

        /// <summary>
        /// Puts an arrow on the target, shifted by offset in the target's space, so it follows the
        /// target. UI targets get the overhead icon arrow, world objects the tutorial arrow. Only one
        /// arrow shows at a time.
        /// </summary>
        public void ShowOverheadArrowAt(Transform target, Vector3 offset)
        {
            HideOverheadArrow();

            if (target == null)
            {
                Debug.LogWarning("PresentationTutorial.ShowOverheadArrowAt: no target.");
                return;
            }

            GameObject prefab = target is RectTransform ? overheadIconArrowPrefab : tutorialArrowPrefab;
            if (prefab == null)
            {
                Debug.LogWarning("PresentationTutorial.ShowOverheadArrowAt: no arrow prefab.");
                return;
            }

            arrowInstance = UnityEngine.Object.Instantiate(prefab);
            arrowInstance.transform.SetParent(target, false);
            arrowInstance.transform.localPosition = offset;
            arrowInstance.SetActive(true);
        }

        public void HideOverheadArrow()
        {
            if (arrowInstance != null)
            {
                UnityEngine.Object.Destroy(arrowInstance);
                arrowInstance = null;
            }
        }

        /// <summary>
        /// Moves the camera over the target; a null target leaves the camera where it is and
        /// completes at once.
        /// </summary>
        public void MoveCamera(Transform target, Action onComplete)
        {
            // Without a camera controller nothing would ever report the move finished.
            Camera cam = Camera.main;
            if (target == null || cam == null || cam.GetComponent<CameraController>() == null)
            {
                if (onComplete != null)
                    onComplete();
                return;
            }

            parent.TransitionCameraTo(target.position, finished =>
            {
                if (onComplete != null)
                    onComplete();
            });
        }

        /// <summary>
        /// Shows or hides the HUD while a tutorial that blocks it runs.
        /// </summary>
        public void BlockHUD(bool block)
        {
            gui.hud.ShowAll(!block);
        }

        /// <summary>
        /// Clears everything a step may have left on screen.
        /// </summary>
        public void HideAll()
        {
            HideOverheadArrow();
            HideRect();
            HideTutorialMessage();
        }

        void ShowOverlay()
        {
            if (!msgView.gameObject.activeSelf)
                msgView.gameObject.SetActive(true);
        }
    }
}
