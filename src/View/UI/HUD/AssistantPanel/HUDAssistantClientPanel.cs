/*
 * Shows a panel while the selected character is an assistant's client. The panel holds the
 * client's name, a localized line with the assistant's name, and a portrait, and its button moves
 * the selection to that assistant. The panel hides itself in Awake. After Init subscribes to
 * selection events, it shows on selection of a client and hides on deselection of that same id.
 * OnDestroy unsubscribes and drops both providers.
 */
using UnityEngine;
using Core.EventSystem;
using View.UI.Base;
using Data;
using Data.Person;
using Data.Person.Info;
using Core.Assets;
using Logic;
using Logic.Characters;
using Logic.Quests;
using Presentation.Providers;

namespace View.UI.HUD.AssistantPanel
{
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/View/UI/HUD/Assistant Client Panel")]
    public class HUDAssistantClientPanel : UIGenericMonoBehaviour
    {
		private ICharacterInteractionProvider characterInteractionProvider;
		private IAssistantsInteractionProvider assistantsInteractionProvider;

		private int  selectedPersonId;

		private Transform portraitHolder;
		private GameObject portraitObject;

        void Awake()
	    {
			// The panel stays hidden until a client is selected.
			gameObject.SetActive(false);
			portraitHolder = genericView.GetTransform("portraitHolder");
			genericView.SetButtonCallback ("selectAssistantBtn",OnSelectTrainerClick);
	    }

		public void Init(ICharacterInteractionProvider characterInteractionProvider,IAssistantsInteractionProvider assistantsInteractionProvider)
		{
			// Without a character provider the panel is never subscribed and stays hidden. The
			// assistants provider is stored without a check.
			if (characterInteractionProvider == null)
				return;

			this.characterInteractionProvider = characterInteractionProvider;
			this.assistantsInteractionProvider = assistantsInteractionProvider;

			characterInteractionProvider.onCharacterSelected += OnCharacterSelected;
			characterInteractionProvider.onCharacterDeselected += OnCharacterDeselected;
		}

		/// <summary>
		/// The client is deselected before the assistant is selected, so the assistant becomes the
		/// single selection. Nothing happens if the client has no assistant.
		/// </summary>
		private void OnSelectTrainerClick()
		{
			PersonAssistant assistant = assistantsInteractionProvider.GetAssistantForClient (selectedPersonId);
			if (assistant == null)
				return;

			characterInteractionProvider.DeselectCharacter (selectedPersonId);
			characterInteractionProvider.SelectCharacter (assistant.id);

		}

		void OnDestroy()
		{
			if (characterInteractionProvider != null)
			{
				characterInteractionProvider.onCharacterSelected -= OnCharacterSelected;
				characterInteractionProvider.onCharacterDeselected -= OnCharacterDeselected;
				characterInteractionProvider = null;
			}
			assistantsInteractionProvider = null;		
		}

		/// <summary>
		/// Characters that are not assistant clients are ignored, and the panel keeps its current
		/// state and selected id.
		/// </summary>
		private void OnCharacterSelected(int id,IPersonInfo personinfo)
		{
			PersonAssistantClient client = assistantsInteractionProvider.GetAssistantClient (id);
			if (client == null)
				return;

			selectedPersonId = id;

			gameObject.SetActive (true);
			UpdateView (client);
		}

		/// <summary>
		/// A deselection of any other character leaves the panel as it is.
		/// </summary>
		private void OnCharacterDeselected(int id)
		{
			if (id != selectedPersonId)
				return;		

			gameObject.SetActive (false);


		}

		private void UpdateView(PersonAssistantClient client)
		{
			PersonAssistantClientData clientData = client.data as PersonAssistantClientData;
			
			genericView.SetText("clientName",client.name);
			genericView.SetText("clientDescription",Loc.Get("assistantClientPanelHeader",clientData.assistantName));

			if (portraitHolder != null)
			{
				// The previous portrait is only deactivated and forgotten before a new one is
				// requested and parented under the holder.
				if(portraitObject!=null)
				{
					portraitObject.SetActive(false);
					portraitObject =  null;
				}
				
				Bounds bounds;
				var portraitObj = characterInteractionProvider.GetPortraitForCharacter(client.id, out bounds);
				if (portraitObj != null)
				{
					portraitObj.transform.SetParent(portraitHolder, false);
					portraitObj.SetActive(true);
					portraitObject = portraitObj;
				}
			}
		}
    }
}
