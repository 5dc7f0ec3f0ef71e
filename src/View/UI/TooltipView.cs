/*
 * Keeps one shared tooltip placed beside a target RectTransform and fades it in after a delay.
 * Show brings it to the front and records the target, but placement waits until LateUpdate. There
 * both rects are converted to screen pixels, the tooltip is centered on the target and kept a
 * margin inside the screen, and it goes above the target, or below it if that overflows. The
 * screen point is then mapped to an anchoredPosition through the canvas size.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using View.UI.Base;

namespace View.UI
{
    public class TooltipView : UIGenericMonoBehaviour
    {
        public static TooltipView instance;

        private RectTransform magnetTarget;
        private bool needUpdate;
        private Camera guiCamera;
        private CanvasGroup canvasGroup;

        public string title
        {
            // A null title hides the title text object and leaves its old text in place.
            set
            {
                if (value != null)
                {
                    this.genericView.SetText("titleText", value);
                }
                this.genericView.SetActive("titleText", value != null);
            }
        }

        public string description
        {
            set
            {
                this.genericView.SetText("descriptionText", value);
            }
        }

        public float delay { get; set; }

        public Vector2 magnetXMargin = Vector2.zero;
        public float screenMargin = 10f;


        void Awake()
        {
            var canvas = transform.AsRectTransform().GetComponentInParent<Canvas>();
            guiCamera = canvas.worldCamera;
            canvasGroup = this.GetComponent<CanvasGroup>();
            instance = this;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show(RectTransform target)
        {
            transform.SetAsLastSibling();
            MagnetTo(target);
            // Only a hidden tooltip gets the delayed fade-in; an already visible one just moves to
            // the new target. A negative delay falls back to 0.5 s.
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                canvasGroup.alpha = 0;
                StartCoroutine(ShowDelayed(delay >= 0 ? delay : 0.5f));
            }
        }


        private IEnumerator ShowDelayed(float delay)
        {
            yield return new WaitForSeconds(delay);
            canvasGroup.alpha = 1;
        }

        private void MagnetTo(RectTransform target)
        {
            magnetTarget = target;
            needUpdate = true;
        }

        public void LateUpdate()
        {
            // Placement runs once per Show, after the frame's updates, so a target that moves
            // later is not followed.
            if (!needUpdate)
                return;
            needUpdate = false;
            UpdateMagnet();
        }

        /// <summary>
        /// The size is twice the distance from the min corner to the center; for example, min (100,
        /// 200) and center (150, 230) give a 100 by 60 rect at (100, 200).
        /// </summary>
        private Rect RectTransformToScreenSpace(RectTransform rectTransform)
        {
            var min = rectTransform.TransformPoint(rectTransform.rect.min);
            var center = rectTransform.TransformPoint(rectTransform.rect.center);

            Vector2 min2 = RectTransformUtility.WorldToScreenPoint(guiCamera, min);
            Vector2 center2 = RectTransformUtility.WorldToScreenPoint(guiCamera, center);
            return new Rect(min2, (center2 - min2) * 2);
       }

        private void UpdateMagnet()
        {
            var target = RectTransformToScreenSpace(magnetTarget);
            var size = RectTransformToScreenSpace(transform as RectTransform);
            target.xMin -= magnetXMargin.x;
            target.xMax += magnetXMargin.y;
            var center = target.center.x;
            // With screen width 800, tooltip width 200 and margin 10, a target center of 50 is
            // pushed to 110.
            if (center - size.width/2 - screenMargin < 0)
                center = size.width/2 + screenMargin;
            if (center + size.width/2 + screenMargin > UnityEngine.Screen.width)
                center = UnityEngine.Screen.width - size.width/2 - screenMargin;

            var yValue = target.yMax + size.height / 2;
            if (yValue + size.height / 2 + screenMargin > UnityEngine.Screen.height)
                yValue = target.yMin - size.height / 2;


            Vector2 position = new Vector2
            { x = center, y = yValue };
           
            SetPositionInScreenSpace(transform as RectTransform, position);
        }

        /// <summary>
        /// Shifts a screen point to an offset from the screen center and scales it to canvas units.
        /// On a 1920 by 1080 screen with a 960 by 540 canvas, (1920, 1080) becomes (480, 270).
        /// </summary>
        static void SetPositionInScreenSpace(RectTransform transform, Vector2 position)
        {
            Vector2 canvasSize = ((RectTransform)transform.GetComponentInParent<Canvas>().transform).rect.size;
            position.x -= UnityEngine.Screen.width / 2f;
            position.y -= UnityEngine.Screen.height / 2f;
            position.x *= canvasSize.x / UnityEngine.Screen.width;
            position.y *= canvasSize.y / UnityEngine.Screen.height;

            transform.anchoredPosition = position;
        }
    }
}
