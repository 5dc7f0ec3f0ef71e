using UnityEngine;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// A language to choose: its name in that language and its flag.
    /// </summary>
    public class SettingsLanguagesListItem : UIBaseViewListItem
    {
        public string languageName
        {
            set { genericView.SetText("languageName", value); }
        }

        public Sprite languageIcon
        {
            set { genericView.SetSprite("languageIcon", value); }
        }
    }
}
