/*
 * Wires the settings window to sound, localisation, support mail and external links. Awake binds
 * the language tab buttons, and Start syncs the music and sound toggles, fills the language list
 * from the supported languages and hooks the show and hide handlers. A language pick is only
 * recorded as a candidate id. It is applied, together with a scheduled full reload, when the
 * window hides or the language panel's back button is pressed, while every show clears the
 * candidate and returns to the main tab.
 */
using Core.EventSystem;
using UnityEngine;
using UnityEngine.UI;
using View.UI;
using UnityEngine.Events;
using View.UI.Base;
using Core.Analytics;
using Core.Assets;
using Logic.Player;

namespace Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Settings")]
    public class PresentationSettings : Presentation.Base.BasePresentationFacade
    {
        View.UI.SettingsView view;
        /// <summary>
        /// Localization id chosen in the language list but not yet applied; emptied on each show
        /// and after it is applied.
        /// </summary>
        string localizationCandidateId;
        private void Awake()
        {
            view = gui.settingsWnd;
            view.currentLanguageBtnClickHandler.AddListener(CurrentLanguageBtnClickHandler);
            view.localizationPanelBackClickHandler.AddListener(OnLocalizationPanelBackClick);
        }

        private void Start()
        {
            view.musicOn = Sound.instance.musicOn;
            view.soundOn = Sound.instance.soundOn;

            view.onMusicHandler.AddListener(OnMusicToggled);
            view.onSoundHandler.AddListener(OnSoundToggled);

            // Re-reads the Sound state whenever the view is shown, so the toggles match changes
            // made since Start.
            view.OnShow_Callback = UpdateView;

            var socialManager = Core.PersistentCore.instance.socialManager;
            gui.rateUs.btnMailTo.onClick.AddListener(OnMailToClick);

            // Both buttons open fixed external web pages.
            view.beltatorGamesBtnClickHandler.AddListener(delegate
                                                       {
                                                           Application.OpenURL("http://tatemgames.com/");
                                                       });
            view.moreGamesBtnClickHandler.AddListener(delegate
                                                      {
                                                          Application.OpenURL("http://tatemgames.com/games/");
                                                      });

            view.btnFeedBack.onClick.AddListener(OnMailToClick);

            view.currentLanguageName = Data.Loc.instance.currentLanguageInfo.localizedName;
            view.currentLanguageSprite = GetFlagSprite(Data.Loc.instance.currentLanguageInfo.iconId);

            var supportedLanguages = Data.Loc.instance.allSupportedLanguages;
            view.languagesList.UpdateItemsCount(supportedLanguages.Length);
            for (int i = 0; i < supportedLanguages.Length; i++)
            {
                var item = view.languagesList[i];
                // idx ties each row back to its index in allSupportedLanguages, which
                // OnLanguageSelected uses.
                item.idx = i;
                item.languageName = supportedLanguages[i].localizedName;
                item.languageIcon = GetFlagSprite(supportedLanguages[i].iconId);
            }
            view.languagesList.OnItemSelected_Callback += OnLanguageSelected;
            view.SwitchTab(SettingsView.SettingsTabs.Main);


            view.btnFriendship.onClick.AddListener(OnFriendshipClick);
            view.OnShowHandler.AddListener(OnSettingsViewShow);
            view.OnHideHandler.AddListener(OnSettingsViewHide);
        }

        void OnLanguageSelected(SettingsLanguagesListItem item)
        {
            // ignore same language
            var supportedLanguages = Data.Loc.instance.allSupportedLanguages;
            var selectedLanguage = supportedLanguages[item.idx];
            // Picking the current language does nothing and leaves the list selectable.
            if (Data.Loc.instance.currentLanguageInfo == selectedLanguage)
                return;
            view.ShowReloadHint();
            // After a real pick, the list collapses to one row showing the chosen language and
            // stops handling selections, so the choice stands until it is applied.
            view.languagesList.UpdateItemsCount(1);
            view.languagesList[0].languageName = supportedLanguages[item.idx].localizedName;
            view.languagesList[0].languageIcon = GetFlagSprite(supportedLanguages[item.idx].iconId);
            localizationCandidateId = selectedLanguage.localizationId;
            view.languagesList.OnItemSelected_Callback -= OnLanguageSelected;
        }

        void OnSettingsViewShow()
        {
            localizationCandidateId = string.Empty;
            view.SwitchTab(SettingsView.SettingsTabs.Main);
        }

        void OnSettingsViewHide()
        {
            CheckIfLanguageSwitched();
        }

        bool CheckIfLanguageSwitched()
        {
            // Any candidate other than the empty string is applied: the language is set, the
            // candidate cleared so a second call does nothing, and a full reload scheduled; the
            // return value says whether that happened.
            if (localizationCandidateId != string.Empty)
            {
                Data.Loc.instance.SetLanguage(localizationCandidateId);
                localizationCandidateId = string.Empty;
                Core.PersistentCore.ScheduleFullReload();
                return true;
            }

            return false;
        }

        void OnLocalizationPanelBackClick()
        {
            // When a language was switched, the pending full reload takes over, so the tab is left
            // as it is.
            if (!CheckIfLanguageSwitched())
            {
                view.SwitchTab(SettingsView.SettingsTabs.Main);
            }
        }

        Sprite GetFlagSprite(string iconId)
        {
            // Resources.Load returns null when no flag sprite exists for iconId.
            return Resources.Load<Sprite>("UI/LanguageIcons/" + iconId);
        }

        private void OnSoundToggled(bool value)
        {
            Debug.Log("Sound toggled " + value);
            Sound.instance.soundOn = value;
        }

        private void OnMusicToggled(bool value)
        {
            Debug.Log("Music toggled " + value);
            Sound.instance.musicOn = value;
        }

        private void UpdateView()
        {
            view.musicOn = Sound.instance.musicOn;
            view.soundOn = Sound.instance.soundOn;
        }

        private void OnMailToClick()
        {
            // Returns the windows to their default state before handing the mail off to
            // ContactSupport.
            gui.windows.ShowDefault();
            var profileId = Core.PersistentCore.instance.networkController.profileId;
            var subject = string.Format("{0} improvements (Player id: {1})"
                , Application.productName
                , profileId != string.Empty ? profileId : "<none>")
                ;

            var body = string.Format("Hello {0}!\n\n", Application.companyName);
            Core.PersistentCore.instance.ContactSupport(subject, body);
        }

        private void OnFriendshipClick()
        {
            gui.windows.ShowDefault();
            // Same flow as OnMailToClick, but without a player id in the subject.
            var subject = string.Format("{0} Beltator Games friendship", Application.productName);

            var body = string.Format("Hello {0}!\n\n", Application.companyName);
            Core.PersistentCore.instance.ContactSupport(subject, body);
        }

        private void CurrentLanguageBtnClickHandler() => view.SwitchTab(SettingsView.SettingsTabs.Localization);
    }
}
