using UnityEngine;
using UnityEngine.UI;

namespace View.UI.OverheadUI
{
    /// <summary>
    /// An overhead bubble with a text; a "hint" Text child is made when txtHint is not set.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Hint Text Icon")]
    public class HintTextIcon : OverheadIcon
    {
        public Text txtHint;

        protected override void Awake()
        {
            base.Awake();
            if (txtHint == null)
            {
                GameObject hintObject = new GameObject("hint");
                hintObject.transform.SetParent(transform, false);
                txtHint = hintObject.AddComponent<Text>();
            }
        }
    }
}
