/*
 * A modal tutorial message: its title and content setters write straight into two Text components
 * found in Awake, where its close button is also bound.
 */
using View.UI.Base;
using UnityEngine.UI;

namespace View.UI
{
    public class TutorialModalMsgView : UIBaseView
    {
        private Text txtTitle;
        private Text txtContent;

        public string title
        {
            set { txtTitle.text = value; }
        }

        public string content
        {
            set { txtContent.text = value; }
        }

        void Awake()
        {
            txtTitle = genericView.GetComponent<Text>("txtTitle");
            txtContent = genericView.GetComponent<Text>("txtContent");
            BindCloseButton();
        }
    }
}
