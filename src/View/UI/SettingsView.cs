/*
 * Drives the settings window's two panels, mainPanel and localizationPanel, which are looked up by
 * name under the root generic view on each access. Awake forwards toggle and button presses to the
 * public UnityEvents, so outside code listens to those rather than to the controls, and then
 * starts on the main tab. SwitchTab shows one panel and hides the other. Opening the language tab
 * clears the reload hint, and ShowReloadHint brings it back. The language list is built on first
 * access, under the localization panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Settings window with two tabs: the main one (music and sound switches, language, feedback
    /// and links) and the language list.
    /// </summary>
    public class SettingsView : UIBaseView
    {
        /// <summary>
        /// In SwitchTab, each value makes exactly one of the two panels visible.
        /// </summary>
        public enum SettingsTabs
        {
            Main,
            Localization
        }

        public UnityEvent<bool> onMusicHandler = new UnityEvent<bool>();
        public UnityEvent<bool> onSoundHandler = new UnityEvent<bool>();
        public UnityEvent currentLanguageBtnClickHandler = new UnityEvent();
        public UnityEvent localizationPanelBackClickHandler = new UnityEvent();
        public UnityEvent beltatorGamesBtnClickHandler = new UnityEvent();
        public UnityEvent moreGamesBtnClickHandler = new UnityEvent();

        /// <summary>
        /// Language row prefab; none makes each row in code.
        /// </summary>
        public GameObject languageItemPrefab;

        private UIViewSubList<SettingsLanguagesListItem> _languagesList;

        public UIViewSubList<SettingsLanguagesListItem> languagesList
        {
            get
            {
                // The list is made once, on first read, under the "languages" child of the
                // localization panel. Later reads return the same list.
                if (_languagesList == null)
                    _languagesList = UIViewSubListFactory<UIViewSubList<SettingsLanguagesListItem>, SettingsLanguagesListItem>.CreateUiList(localizationPanel.GetTransform("languages"), languageItemPrefab);
                return _languagesList;
            }
        }

        public bool musicOn
        {
            set { mainPanel.SetToggleOn("music", value); }
        }

        public bool soundOn
        {
            set { mainPanel.SetToggleOn("sound", value); }
        }

        public Button btnFeedBack
        {
            get { return mainPanel.GetComponent<Button>("btnFeedBack"); }
        }

        public Button btnFriendship
        {
            get { return mainPanel.GetComponent<Button>("btnFriendship"); }
        }

        public string currentLanguageName
        {
            set { mainPanel.SetText("currentLanguageName", value); }
        }

        public Sprite currentLanguageSprite
        {
            set { mainPanel.SetSprite("currentLanguageIcon", value); }
        }

        private UIGenericView mainPanel
        {
            get { return genericView.GetComponent<UIGenericView>("mainPanel"); }
        }

        private UIGenericView localizationPanel
        {
            get { return genericView.GetComponent<UIGenericView>("localizationPanel"); }
        }

        private void Awake()
        {
            BindCloseButton();
            // The toggle's value is passed on unchanged: a music toggle turned off invokes
            // onMusicHandler with false.
            mainPanel.SetToggleCallback("music", value => onMusicHandler.Invoke(value));
            mainPanel.SetToggleCallback("sound", value => onSoundHandler.Invoke(value));
            mainPanel.SetButtonCallback("btnCurrentLanguage", () => currentLanguageBtnClickHandler.Invoke());
            mainPanel.SetButtonCallback("btnBeltatorGames", () => beltatorGamesBtnClickHandler.Invoke());
            mainPanel.SetButtonCallback("btnMoreGames", () => moreGamesBtnClickHandler.Invoke());
            localizationPanel.SetButtonCallback("btnBack", () => localizationPanelBackClickHandler.Invoke());
            // Called last, after every callback is bound, so Awake always leaves the main panel
            // showing and the language panel hidden.
            SwitchTab(SettingsTabs.Main);
        }

        public void SwitchTab(SettingsTabs tab)
        {
            mainPanel.gameObject.SetActive(tab == SettingsTabs.Main);
            localizationPanel.gameObject.SetActive(tab == SettingsTabs.Localization);
            // Hiding the hint here keeps a hint from an earlier visit from showing when the list
            // is opened again.
            if (tab == SettingsTabs.Localization)
                localizationPanel.SetActive("reloadHint", false);
        }

        /// <summary>
        /// Tells the player the new language applies after a reload.
        /// </summary>
        public void ShowReloadHint()
        {
            // The wording is fetched from Data.Loc at each call.
            localizationPanel.SetText("reloadHint", Data.Loc.Get("settingsReloadHint"));
            localizationPanel.SetActive("reloadHint", true);
        }
    }
}
