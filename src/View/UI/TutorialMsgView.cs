/*
 * Drives tutorial hints: left or right text panels, a modal message, and a shadow overlay that
 * darkens everything except a highlighted rectangle. The nested targeter turns a world position
 * provider or a RectTransform into a center and half-size in the root's units, recomputed on every
 * read. While the rectangle is shown, Update asks the targeter whether either value changed since
 * its last check. Only then does it resize four shadow strips around the hole and a center piece
 * over it. Hiding the modal message raises this view's onHideHandler.
 */
using System;
using Logic.Quests;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using View.UI.Base;
using View.UI.OverheadUI;

namespace View.UI
{
    public class TutorialMsgView : UIGenericMonoBehaviour
    {
        private TutorialShadowTargeter shadowTargeter;
        private bool isRectShowingBuffer;
        private RectTransform       leftPart, rightPart, topPart, bottomPart, centerPart;

        private Color       defaultColor;

        public UnityEvent onHideHandler = new SimpleEvent();

        public TutorialModalMsgView modalMsgView
        {
            // Looked up by name on each access rather than cached.
            get { return genericView.GetComponent<TutorialModalMsgView>("modalMsgView"); }
        }

        private bool isRectShowing
        {
            get
            {
                return isRectShowingBuffer;
            }
            // Turning it on lays out the shadow before rectRoot becomes active; if the target's
            // values match the last check, no layout happens.
            set
            {
                if (value)
                    UpdateShadowRect();

                genericView.SetActive("rectRoot", value);
                isRectShowingBuffer = value;
            }
        }

        string content
        {
            set
            {
                genericView.SetText("descriptionTextLeft", value);
                genericView.SetText("descriptionTextRight", value);
            }
        }

        class TutorialShadowTargeter
        {
            private readonly RectTransform root;
            private readonly Camera mainCamera;
            private Func<Vector2> rectSizeGetter;
            private Func<Vector2> rectScreenCenterGetter;

            /// <summary>
            /// Center and size seen by the last WasUpdated call.
            /// </summary>
            private Vector2 centerBuffer;
            private Vector2 sizeBuffer;

            private TutorialShadowTargeter()
            {
            }

            public TutorialShadowTargeter(RectTransform root, Camera mainCamera)
            {
                this.root = root;
                this.mainCamera = mainCamera;
            }

            public Vector2 rectSize
            {
                get { return rectSizeGetter.Invoke(); }
            }

            public Vector2 rectScreenCenter
            {
                get { return rectScreenCenterGetter.Invoke(); }
            }

             /// <summary>
             /// The center comes from viewport coordinates scaled to the root size; for example,
             /// viewport (0.5, 0.25) on a 1000 by 600 root gives (500, 150) before targetOffset is
             /// added. targetSize is used as the half-size exactly as given.
             /// </summary>
             public void SetTarget
                    (IWorldPositionProvider provider 
                    ,Vector2 targetSize
                    ,Vector2 targetOffset)
            {
                rectScreenCenterGetter = () =>
                {
                    var worldPos = provider.GetWorldPosition();
                    var rootSize = root.rect.size;
                    // всё по пикселям, так что нам надо спроецировать юнити-позицию в координаты нашего рута
                    var screenUnityPos = (Vector2)mainCamera.WorldToViewportPoint(worldPos);
                    screenUnityPos.x = screenUnityPos.x*rootSize.x;
                    screenUnityPos.y = screenUnityPos.y*rootSize.y;
                    return screenUnityPos + targetOffset;
                };
                rectSizeGetter = () => targetSize;
            }


            /// <summary>
            /// Converts the target's center into root-local space and adds half the root size,
            /// which puts the origin at the root's lower-left corner when its pivot is centered.
            /// The half-size is half the target's rect, so the hole matches the target.
            /// </summary>
            public void SetTarget
                    (RectTransform rectTransform)
            {
                rectScreenCenterGetter = () =>
                {
                    var worldPosition = rectTransform.TransformPoint(rectTransform.rect.center);
                    var unityCanvasPos = root.InverseTransformPoint(worldPosition);
                    return (Vector2) unityCanvasPos + root.rect.size/2;
                };
                rectSizeGetter = () => rectTransform.rect.size/2;
            }


            /// <summary>
            /// Reads both getters and stores the results, so a change is reported once; a second
            /// call with the same values returns false.
            /// </summary>
            public bool WasUpdated()
            {
                var screenPos = rectScreenCenter;
                var rectSize = this.rectSize;

                if (centerBuffer != screenPos ||
                    sizeBuffer != rectSize)
                {
                    centerBuffer = screenPos;
                    sizeBuffer = rectSize;
                    return true;
                }

                return false;
            }
        }


        void Awake()
        {
            leftPart = genericView.GetComponent<RectTransform>("leftShadowPart");
            rightPart = genericView.GetComponent<RectTransform>("rightShadowPart");
            topPart = genericView.GetComponent<RectTransform>("topShadowPart");
            bottomPart = genericView.GetComponent<RectTransform>("bottomShadowPart");
            centerPart = genericView.GetComponent<RectTransform>("centerShadowPart");

            // The strips' original color is kept so SetShadowVisibility can restore it after
            // making them transparent.
            defaultColor = leftPart.GetComponent<Image>().color;


            // The false path never touches shadowTargeter, which is only created on the next line.
            isRectShowing = false;
            shadowTargeter = new TutorialShadowTargeter(GetComponent<RectTransform>(), Camera.main);

            modalMsgView.OnHideHandler.AddListener(() => onHideHandler.Invoke());
        }

        public void ShowTextHint(string message,bool anchoredAtLeftSide)
        {
            // Both panels get the text; only the chosen side is then shown.
            content = message;

            genericView.SetActive("messagePanelLeft", anchoredAtLeftSide);
            genericView.SetActive("messagePanelRight", !anchoredAtLeftSide);
        }

        public void ShowModalMessage(string title, string message)
        {
            modalMsgView.title = title;
            modalMsgView.content = message;
            modalMsgView.Show();
        }

        public void HideTextHint()
        {
            genericView.SetActive("messagePanelLeft", false);
            genericView.SetActive("messagePanelRight", false);
        }

        public void ShowRectAt
            (IWorldPositionProvider provider
            ,Vector2 rectTargetSize
            ,Vector2 rectTargetOffset
            ,bool isShadowVisible)
        {
            shadowTargeter.SetTarget(provider, rectTargetSize,rectTargetOffset);
            isRectShowing = true;

            SetShadowVisibility(isShadowVisible);
        }

        public void ShowRectAt(RectTransform rectTransform,bool isShadowVisible)
        {
            shadowTargeter.SetTarget(rectTransform);
            isRectShowing = true;
            SetShadowVisibility(isShadowVisible);
        }

        /// <summary>
        /// Hiding the shadow only makes the five images fully transparent; the objects stay active.
        /// When visible, the center piece is opaque white.
        /// </summary>
        private void SetShadowVisibility(bool isShadowVisible)
        {
            Color color = isShadowVisible ? defaultColor : new Color(0f, 0f, 0f, 0f);
            
            leftPart.GetComponent<Image>().color = color;
            rightPart.GetComponent<Image>().color = color;
            topPart.GetComponent<Image>().color = color;
            bottomPart.GetComponent<Image>().color = color;
            centerPart.GetComponent<Image>().color = isShadowVisible ? new Color(1f, 1f, 1f, 1f) : new Color(0f, 0f, 0f, 0f); ;
        }

        public void HideRect()
        {
            isRectShowing = false;
        }

       

        void Update()
        {
            if (isRectShowing)
            {
                UpdateShadowRect();
            }
        }

     
        void UpdateShadowRect()
        {
            if (!shadowTargeter.WasUpdated())
                return;

       
            Vector2 rectPos = shadowTargeter.rectScreenCenter;
            Vector2 rectSize = shadowTargeter.rectSize;
            Vector2 rootSize = GetComponent<RectTransform>().rect.size;
            
            // rectSize is a half-size. With a 1000 by 600 root, center (500, 300) and half-size
            // (100, 50), leftTop is (400, 250) and rightBottom (600, 350). The left strip is then
            // 400 wide at full height, the right strip starts at x 600, the bottom is 200 by 250
            // at (400, 0), the top is 200 by 250 at (400, 350), and the center is 200 by 100.
            var leftTop = rectPos - rectSize;
            var rightBottom = rectPos + rectSize;

            // Positions are offsets from the root's lower-left corner, the same origin the
            // targeter's values use.
            leftPart.anchoredPosition = Vector2.zero;
            leftPart.sizeDelta = new Vector2(leftTop.x, rootSize.y);

            rightPart.anchoredPosition = new Vector2(rightBottom.x, 0);
            rightPart.sizeDelta = new Vector2(rootSize.x - rightBottom.x, rootSize.y);

            bottomPart.anchoredPosition = new Vector2(leftTop.x, 0);
            bottomPart.sizeDelta = new Vector2(rightBottom.x - leftTop.x, leftTop.y);

            topPart.anchoredPosition = new Vector2(leftTop.x, rightBottom.y);
            topPart.sizeDelta = new Vector2(rightBottom.x - leftTop.x, rootSize.y - rightBottom.y);

            centerPart.anchoredPosition = leftTop ;
            centerPart.sizeDelta = rightBottom - leftTop;
        }
    }
}
