/*
 * Provides localized strings through a singleton that is created on first use. Construction picks
 * a language: a stored PlayerPrefs choice first, then the system language, then English. It then
 * builds a getter for the matching column of LocalizationTextItem and fills a dictionary from the
 * localization CSV. Static lookups go through instance, and a missing id comes back wrapped in
 * brackets instead of throwing. SetLanguage stores the new choice and rebuilds the instance, so
 * text fetched earlier stays in the old language.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Data
{
    public class Loc
    {
        private static Loc _instance;
        public LocalizationLanguageItem currentLanguageInfo { get; private set; }
        public LocalizationLanguageItem[] allSupportedLanguages { get; private set; }


        public Loc()
        {
            LocalizationTextItem[] localizationTextItems = FileSystem.ParserCSV.ParseToArray<LocalizationTextItem>(FileSystem.ResourcePaths.BalanceTables.localizationText);
            Func<LocalizationTextItem, string> getter = CreateCurrentLanguageGetter();
            foreach (LocalizationTextItem item in localizationTextItems)
            {
                // If a key repeats, the first row is kept and each later one is logged and
                // skipped.
                if (texts.ContainsKey(item.id))
                {
                    Debug.LogWarningFormat("Localization already exists text for key {0}. Skipped.", item.id);
                    continue;
                }
                texts.Add(item.id, getter(item));
            }
        }

        private Func<LocalizationTextItem, string> CreateCurrentLanguageGetter()
        {
            var lang = GetCurrentLanguage();
            Debug.LogFormat("System language {0}. Select {1} language from localization.", Application.systemLanguage, lang);
            // Finds the language column on LocalizationTextItem by field name, so a language id
            // only works when a field with exactly that name exists, such as English or Russian.
            var languageItemType = typeof (Loc).GetNestedTypes(BindingFlags.NonPublic).First(i => i.Name.Contains("LocalizationTextItem"));
            FieldInfo field = languageItemType.GetField(lang);
            if (field != null)
                return (item) => (string)field.GetValue(item);

            Debug.LogWarningFormat("Can't find localization language getter for language '{0}', set default '{1}'. System language is '{2}'", lang, englishLang, Application.systemLanguage);
            // Any other language id falls back to the English column.
            return item => item.English;
        }

        private string GetCurrentLanguage()
        {
            // Each new Loc starts with this null, so the language table is parsed again on every
            // construction, including after SetLanguage.
            if (allSupportedLanguages == null)
            {
                allSupportedLanguages = FileSystem.ParserCSV.ParseToArray<LocalizationLanguageItem>(FileSystem.ResourcePaths.BalanceTables.localizationLanguages);
            }

            //Restore
            if (PlayerPrefs.HasKey(PlayerPrefsLocalizationLanguage))
            {
                var restoredLang = PlayerPrefs.GetString(PlayerPrefsLocalizationLanguage);
                // A stored id is used only if it still appears in the language table; otherwise a
                // language is chosen afresh and replaces the stored one.
                if (allSupportedLanguages.Any(i => i.localizationId == restoredLang))
                {
                    Debug.LogFormat("Localization language restored from PlayerPrefs, language is {0}", restoredLang);
                    currentLanguageInfo = allSupportedLanguages.FirstOrDefault(i => i.localizationId == restoredLang);
                    return  restoredLang; 
                }
            }

            //Generate new
            string lang = englishLang;
            // Matches the system language's enum name, e.g. Russian, against languageId and uses
            // that row's localizationId.
            var languageInfo = allSupportedLanguages.FirstOrDefault(l => l.languageId == Application.systemLanguage.ToString());
            if (languageInfo == null)
            {
                Debug.LogWarningFormat("Can't find localization language for system language '{0}', set default '{1}'.", Application.systemLanguage, englishLang);
            }
            else
            {
                lang = languageInfo.localizationId;
            }

            Debug.LogFormat("Can't find stored localization language data, selected new '{0}' language", lang);
            // Stores the choice, so the next start takes the restore path above.
            PlayerPrefs.SetString(PlayerPrefsLocalizationLanguage, lang);
            LocalizationLanguageItem currentItem = allSupportedLanguages.FirstOrDefault(i => i.localizationId == lang);
            //set default language                                        
            if (currentItem == null)
                currentItem = allSupportedLanguages.FirstOrDefault(i => i.localizationId == "English");
            currentLanguageInfo = currentItem;
            return lang;
        }

        protected class LocalizationTextItem
        {
            public string id;
            public string English;
            public string Russian;
        }

        public class LocalizationLanguageItem
        {
            public string localizedName;
            public string iconId;
            public string languageId;
            public string localizationId;
        }

        private readonly System.Collections.Generic.Dictionary<string, string> texts = new System.Collections.Generic.Dictionary<string, string>();
        private static readonly string PlayerPrefsLocalizationLanguage = "LocalizationLanguage";
        private static readonly string englishLang = "English";


        public static Loc instance
        {
            // Built on first access, and building it reads both CSV tables.
            get { return _instance ?? (_instance = new Loc()); }
        }

        static readonly string NotFoundValueMask = "[{0}]";

        public string this[string id]
        {
            get
            {
                // For example, a missing id 'btn_ok' yields '[btn_ok]'.
                return texts.ContainsKey(id) ? texts[id] : string.Format(NotFoundValueMask, id);
            }
        }

        /// <summary>
        /// The new Loc reads the stored id back through GetCurrentLanguage, so an id missing from
        /// the language table gets replaced by a choice based on the system language.
        /// </summary>
        public void SetLanguage(string localizationId)
        {
            PlayerPrefs.SetString(PlayerPrefsLocalizationLanguage, localizationId);
            _instance = null;
            _instance = new Loc();
        }

        public static string Get(string id)
        {
            return instance[id];
        }

        public static bool Exists(string id)
        {
            return instance.texts.ContainsKey(id);
        }

        public static int CountWithPrefix(string idPrefix)
        {
            return instance.texts.Keys.Count(id => id.StartsWith(idPrefix));
        }
        public static string GetWithPrefix(string idPrefix, int idx)
        {
            // Sorts the matching values, not the keys, alphabetically and takes the one at idx. An
            // index past the end or an empty value returns '[prefix]'.
            var value = instance.texts.Where(pair => pair.Key.StartsWith(idPrefix)).Select(pair => pair.Value).OrderBy(value1 => value1).ElementAtOrDefault(idx);
            return value == null || value == string.Empty ? string.Format(NotFoundValueMask, idPrefix) : value;
        }

        /// <summary>
        /// A placeholder with no matching argument, such as {2} with two args, gives
        /// '[FormatError:id]'; any other exception gives '[id]'.
        /// </summary>
        public static string Get(string id, params object[] args)
        {
            try
            {
                return string.Format(instance[id], args);
            }
            catch (FormatException)
            {
                return String.Format("[FormatError:{0}]", id);
            }
            catch (Exception)
            {
                return string.Format(NotFoundValueMask, id);
            }
        }

        public static string Get(TimeSpan timeSpan)
        {
            return View.PrintHelper.GetTimeString(timeSpan);
        }
    }
}
