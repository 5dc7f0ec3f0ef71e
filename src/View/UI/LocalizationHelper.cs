using UnityEngine;
using UnityEngine.UI;

namespace View.UI
{
    /// <summary>
    /// Fills the label on its object with the text of a localisation key.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Text))]
    [AddComponentMenu("Kingdom/View/UI/Localization Helper")]
    public class LocalizationHelper : MonoBehaviour
    {
        private string key;

        public string localizationKeyString
        {
            get { return key; }
            set
            {
                key = value;
                GetComponent<Text>().text = string.IsNullOrEmpty(value) ? string.Empty : Data.Loc.Get(value);
            }
        }
    }
}
