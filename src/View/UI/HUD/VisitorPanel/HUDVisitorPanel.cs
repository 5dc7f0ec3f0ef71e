/*
 * Shows the name and level of a selected visitor and turns its kick and claim buttons into events.
 * Init subscribes to the provider's select and deselect events, and OnDestroy unsubscribes from
 * that same provider. A selection whose info is visitor info fills the texts, remembers the id and
 * shows the panel; a deselect of that id hides it. The events carry no id, so a listener has to
 * know itself which visitor is selected.
 */
using System;
using Data.Person;
using Data.Person.Info;
using Presentation.Providers;
using UnityEngine;
using View.UI.Base;

namespace View.UI.HUD.VisitorPanel
{
    /// <summary>
    /// Panel for a selected visitor: name and level, a kick button and a claim button. The
    /// requests go to whoever listens; they act on the selected visitor.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Visitor Panel")]
    public class HUDVisitorPanel : UIGenericMonoBehaviour
    {
        public event Action OnKickRequest;
        public event Action OnClaimRequest;

        private ICharacterInteractionProvider characterInteractionProvider;
        /// <summary>
        /// Holds PersonData.InvalidId while no visitor is shown.
        /// </summary>
        private int selectedPersonId = PersonData.InvalidId;

        void Awake()
        {
            gameObject.SetActive(false);
            // The lambdas read the events at click time, so handlers added after Awake are called
            // too, and a click with no handler does nothing.
            genericView.SetButtonCallback("btnKick", () => { if (OnKickRequest != null) OnKickRequest(); });
            genericView.SetButtonCallback("btnClaim", () => { if (OnClaimRequest != null) OnClaimRequest(); });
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
            // Other person kinds leave the panel and its remembered id as they are.
            if (!(personInfo is IPersonVisitorInfo))
                return;

            selectedPersonId = id;
            genericView.SetText("visitorName", personInfo.name);
            genericView.SetText("visitorLevel", personInfo.level.ToString());
            gameObject.SetActive(true);
        }

        private void OnCharacterDeselected(int id)
        {
            // A deselect for another person must not hide the visitor shown.
            if (id != selectedPersonId)
                return;

            selectedPersonId = PersonData.InvalidId;
            gameObject.SetActive(false);
        }
    }
}
