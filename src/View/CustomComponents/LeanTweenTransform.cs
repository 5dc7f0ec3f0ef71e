using UnityEngine;
using UnityEngine.UI;

namespace View.CustomComponents
{
    /// <summary>
    /// A plank of the quest board: RunTween flips it (a half turn about its vertical axis, back and
    /// forth) and gives it the colour of the index (0 white, 1 green, 2 red), shown by the Graphic
    /// components under it; the "flag" child shows for green and red.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Custom Components/Lean Tween Transform")]
    public class LeanTweenTransform : MonoBehaviour
    {
        public Color[] colors = new Color[] { Color.white, new Color(0f, 1f, 0f, 1f), new Color(1f, 0f, 0f, 1f) };
        public Vector3 flipEulerAngles = new Vector3(0f, 180f, 0f);
        public float tweenTime = 0.3f;
        public GameObject flag;

        int tweenId;

        /// <summary>
        /// The colour index set last.
        /// </summary>
        public int colorIndex { get; private set; }

        public Color color { get; private set; }

        public void RunTween(int colorIndex)
        {
            if (colors == null || colors.Length == 0)
            {
                return;
            }
            this.colorIndex = Mathf.Clamp(colorIndex, 0, colors.Length - 1);
            color = colors[this.colorIndex];
            foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
            {
                graphic.color = color;
            }
            if (flag != null)
            {
                flag.SetActive(this.colorIndex != 0);
            }
            if (tweenId != 0 && LeanTween.isTweening(tweenId))
            {
                return;
            }
            if (tweenTime > 0f)
            {
                Vector3 start = transform.eulerAngles;
                tweenId = LeanTween.rotate(gameObject, start + flipEulerAngles, tweenTime).setLoopPingPong(1).id;
            }
        }
    }
}
