using UnityEngine;
using UnityEngine.UI;

namespace View.UI.OverheadUI
{
    /// <summary>
    /// An overhead icon with one picture and a short text. The text names what the picture shows
    /// (the state, with its count), so that it can be read off the screen; a "label" Text child is
    /// made when txtLabel is not set.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Single Action Icon")]
    public class SingleActionIcon : OverheadIcon
    {
        public Image image;
        public Text txtLabel;

        public string state { get; private set; }

        public Sprite sprite { get; private set; }

        public string label { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            if (txtLabel == null)
            {
                GameObject labelObject = new GameObject("label");
                labelObject.transform.SetParent(transform, false);
                txtLabel = labelObject.AddComponent<Text>();
            }
        }

        public void SetData(string state, Sprite sprite, string label)
        {
            this.state = state;
            this.sprite = sprite;
            this.label = label;
            if (image != null)
            {
                image.sprite = sprite;
            }
            if (txtLabel != null)
            {
                txtLabel.text = label;
            }
        }
    }
}
