/*
 * Shows the name, localized type and training mark of a selected sportsman. Init subscribes to the
 * provider's select and deselect events, and OnDestroy unsubscribes from that same provider. A
 * selection whose info is sportsman info fills the texts, remembers the id and shows the panel; a
 * deselect of that same id clears it and hides the panel.
 */
using Data;
using Data.Person;
using Data.Person.Info;
using Presentation.Providers;
using UnityEngine;
using View.UI.Base;

namespace View.UI.HUD.SportsmanPanel
{
    /// <summary>
    /// Panel for a selected sportsman: name and sportsman type.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Sportsman Panel")]
    public class HUDSportsmanPanel : UIGenericMonoBehaviour
    {
        private ICharacterInteractionProvider characterInteractionProvider;
        /// <summary>
        /// Holds PersonData.InvalidId while no sportsman is shown.
        /// </summary>
        private int selectedPersonId = PersonData.InvalidId;

        void Awake()
        {
            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            if (characterInteractionProvider != null)
            {
                characterInteractionProvider.onCharacterSelected -= OnCharacterSelected;
                characterInteractionProvider.onCharacterDeselected -= OnCharacterDeselected;
                characterInteractionProvider = null;
            }
        }

        public void Init(ICharacterInteractionProvider characterInteractionProvider)
        {
            if (characterInteractionProvider == null)
                return;

            this.characterInteractionProvider = characterInteractionProvider;
            characterInteractionProvider.onCharacterSelected += OnCharacterSelected;
            characterInteractionProvider.onCharacterDeselected += OnCharacterDeselected;
        }

        private void OnCharacterSelected(int id, IPersonInfo personInfo)
        {
            var sportsmanInfo = personInfo as IPersonSportsmanInfo;
            if (sportsmanInfo == null)
                return;

            selectedPersonId = id;
            genericView.SetText("sportsmanName", personInfo.name);
            // The key is built from the enum's numeric value: a type whose value is 2 reads
            // "sportsman2Name".
            genericView.SetText("sportsmanType", Loc.Get("sportsman" + (int)sportsmanInfo.sportsmanType + "Name"));
            genericView.SetActive("trainingIcon", personInfo.isTraining);
            gameObject.SetActive(true);
        }

        private void OnCharacterDeselected(int id)
        {
            // A deselect for another person, such as a visitor this panel ignored, must not hide
            // the sportsman shown.
            if (id != selectedPersonId)
                return;

            selectedPersonId = PersonData.InvalidId;
            gameObject.SetActive(false);
        }
    }
}
