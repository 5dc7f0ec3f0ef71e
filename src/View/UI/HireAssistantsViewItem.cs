using Data;
using UnityEngine;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// One assistant on offer: name, portrait, first skill and hire price. Its hire button
    /// chooses the row.
    /// </summary>
    public class HireAssistantsViewItem : UIBaseViewListItem
    {
        private GameObject portrait;

        public string assistantName
        {
            set { genericView.SetText("assistantName", value); }
        }

        public Cost hireCost
        {
            set { genericView.GetComponent<CostViewSubList>("hireCost").mediator.SetView(value, null); }
        }

        public Sprite skillIcon
        {
            set { genericView.SetSprite("skillIcon", value); }
        }

        public string skillAmount
        {
            set { genericView.SetText("skillAmount", value); }
        }

        private void Awake()
        {
            genericView.SetButtonCallback("btnHire", () => OnPointerClick(null));
        }

        /// <summary>
        /// Puts the portrait object under the portrait holder, in place of the one shown before.
        /// </summary>
        public void SetPortrait(GameObject portraitObject)
        {
            if (portrait != null && portrait != portraitObject)
                portrait.SetActive(false);

            portrait = portraitObject;
            if (portraitObject == null)
                return;

            portraitObject.transform.SetParent(genericView.GetTransform("portraitHolder"), false);
            portraitObject.SetActive(true);
        }
    }
}
