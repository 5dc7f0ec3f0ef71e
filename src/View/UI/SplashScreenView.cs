using System;
using UnityEngine;
using UnityEngine.UI;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// The loading screen: fades in over the game and out again, with a progress bar, a tip and
    /// the version. Show and Hide call back when the fade is over (at once when immediately).
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/Splash Screen View")]
    public class SplashScreenView : UIGenericMonoBehaviour
    {
        public float fadeTime = 0.5f;

        /// <summary>
        /// The version label's format while the label is empty; {0} is the version.
        /// </summary>
        public string defaultVersionFormat = "v{0}";

        private int fadeTweenId;

        public bool progressOn
        {
            set { genericView.SetActive("progress", value); }
        }

        public float progressValue
        {
            set { genericView.GetComponent<Slider>("progress").value = value; }
        }

        public string progressText
        {
            set { genericView.SetText("progressText", value); }
        }

        public bool tipOn
        {
            set { genericView.SetActive("tip", value); }
        }

        public string tipText
        {
            set { genericView.SetText("tip", value); }
        }

        /// <summary>
        /// Read as a format holding {0}, then written with the version filled in.
        /// </summary>
        public string versionText
        {
            get
            {
                string text = genericView.GetComponent<Text>("version").text;
                return string.IsNullOrEmpty(text) ? defaultVersionFormat : text;
            }
            set { genericView.SetText("version", value); }
        }

        public void Show(Action done, bool immediately = false)
        {
            transform.SetAsLastSibling();
            gameObject.SetActive(true);
            Fade(1f, immediately, done);
        }

        public void Hide(Action done, bool immediately = false)
        {
            if (!gameObject.activeSelf)
            {
                if (done != null)
                    done();
                return;
            }
            Fade(0f, immediately, () =>
            {
                gameObject.SetActive(false);
                if (done != null)
                    done();
            });
        }

        private void Fade(float alpha, bool immediately, Action done)
        {
            CanvasGroup group = GetComponent<CanvasGroup>();
            if (group == null)
                group = gameObject.AddComponent<CanvasGroup>();

            if (fadeTweenId != 0)
            {
                LeanTween.cancel(fadeTweenId);
                fadeTweenId = 0;
            }

            if (immediately || fadeTime <= 0f)
            {
                group.alpha = alpha;
                if (done != null)
                    done();
                return;
            }

            fadeTweenId = LeanTween.alphaCanvas(group, alpha, fadeTime).setOnComplete(() =>
            {
                fadeTweenId = 0;
                if (done != null)
                    done();
            }).id;
        }
    }
}
