using UnityEngine;
using UnityEngine.Events;
using View.UI.Base;

namespace View.UI.Quests
{
    /// <summary>
    /// The present of the main daily quest. A tap on it claims the quest; once claimed the
    /// backpack opens and its two resources jump to a target (the storage button), with events at
    /// the start and the end of the jump.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/Quests/Daily Quest Main Present View")]
    public class DailyQuestMainPresentView : UIGenericMonoBehaviour
    {
        public UnityEvent onPresentClicked = new UnityEvent();
        public UnityEvent resourcesJumpAnimationStart = new UnityEvent();
        public UnityEvent resourcesJumpAnimationFinish = new UnityEvent();

        public float jumpTime = 1f;

        private int jumpsRunning;

        void Awake()
        {
            genericView.SetButtonCallback("present", () => onPresentClicked.Invoke());
            genericView.SetActive("resource1", false);
            genericView.SetActive("resource2", false);
        }

        /// <summary>
        /// The idle present wiggles to say it can be opened.
        /// </summary>
        public void SetIdleState(bool isActive)
        {
            genericView.SetActive("presentReady", isActive);
            presentAnimator.SetBool("idle", isActive);
        }

        public void SetPresentTapTrigger()
        {
            presentAnimator.SetTrigger("tap");
        }

        public void StartBackpackOpening(Sprite resource1, Sprite resource2, Transform target)
        {
            genericView.SetActive("presentReady", false);
            resourcesJumpAnimationStart.Invoke();
            jumpsRunning = 0;
            Jump("resource1", resource1, target);
            Jump("resource2", resource2, target);
        }

        private Animator presentAnimator
        {
            get { return genericView.GetComponent<Animator>("present"); }
        }

        private void Jump(string partName, Sprite sprite, Transform target)
        {
            genericView.SetSprite(partName, sprite);
            GameObject icon = genericView.GetTransform(partName).gameObject;
            icon.transform.localPosition = Vector3.zero;
            icon.SetActive(true);
            jumpsRunning++;
            LeanTween.move(icon, target.position, jumpTime).setEase(LeanTweenType.easeInCubic).setOnComplete(() =>
            {
                icon.SetActive(false);
                icon.transform.localPosition = Vector3.zero;
                jumpsRunning--;
                if (jumpsRunning == 0)
                    resourcesJumpAnimationFinish.Invoke();
            });
        }
    }
}
