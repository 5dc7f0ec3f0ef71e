/*
 * Shows details for a selected assistant. These include the name, a child view matching the
 * current state, the details or assign button, a portrait and state-specific content such as
 * workout timing, open level-up objectives or collected coins. It follows the character provider's
 * selection events after Init and refreshes on the static assistant change-state event while that
 * assistant is selected. Either button raises onShowAssistantDetails with the selected id, then
 * deselects the character.
 */
using System;
using UnityEngine;
using Core.EventSystem;
using View.UI.Base;
using Data;
using Data.Person;
using Core.Assets;
using Logic;
using Logic.Characters;
using System.Collections.Generic;
using Logic.Quests;
using System.Linq;
using Data.Quests;
using Core;
using View.UI.HUD.VisitorPanel;
using Presentation.Providers;
using Data.Person.Info;

namespace View.UI.HUD.AssistantPanel
{
	[AddComponentMenu("Kingdom/View/UI/HUD/Assistant Panel")]
	[DisallowMultipleComponent]
	public class HUDAssistantPanel : UIGenericMonoBehaviour
	{
		public delegate void OnShowAssistantDetails (int assistantId);
		public event OnShowAssistantDetails onShowAssistantDetails;

		/// <summary>
		/// Item prefab for the objective list created in Awake.
		/// </summary>
		public GameObject assistantPanelObjectivePrefab;

		private ICharacterInteractionProvider characterInteractionProvider;
		private IAssistantsInteractionProvider assistantsInteractionProvider;
		private int selectedPersonId;
		/// <summary>
		/// Holds the open level-up objectives shown in the WorkoutIdle state.
		/// </summary>
		private AssistantDetailsObjectiveList workoutIdleObjectivesList;

		private Transform portraitHolder;
		private GameObject portraitObject;


		/// <summary>
		/// Subscribes to a static event, so the matching unsubscribe in OnDestroy is needed for the
		/// destroyed component to stop receiving it.
		/// </summary>
		void Awake()
		{
			// Both buttons share one handler; UpdateView makes only one of them visible at a time.
			genericView.SetButtonCallback ("detailsBtn", ShowDetails);
			genericView.SetButtonCallback ("assignBtn", ShowDetails);

			workoutIdleObjectivesList = UIViewSubListFactory<AssistantDetailsObjectiveList, AssistantDetailsObjectiveItem>.CreateUiList (genericView.GetTransform ("workcoutIdleObjectivesListRoot"),assistantPanelObjectivePrefab);
			gameObject.SetActive (false);
			StaticEvent<AssistantChangeStateEvent.Delegate, PersonAssistantData>.Event += OnAssistantChangeState;
			portraitHolder = genericView.GetTransform("portraitHolder");
		}
		
		void OnDestroy()
		{
			StaticEvent<AssistantChangeStateEvent.Delegate, PersonAssistantData>.Event -= OnAssistantChangeState;
			if(characterInteractionProvider!=null)
			{
				characterInteractionProvider.onCharacterSelected-=OnCharacterSelected;
				characterInteractionProvider.onCharacterDeselected-=OnCharacterDeselected;
				characterInteractionProvider=null;
			}	
			assistantsInteractionProvider = null;
		}

		/// <summary>
		/// Listeners get the id before the deselection.
		/// </summary>
		private void ShowDetails()
		{
			if (onShowAssistantDetails != null)
			{
				onShowAssistantDetails(selectedPersonId);
			}

			characterInteractionProvider.DeselectCharacter (selectedPersonId);
		}

		public void Init(ICharacterInteractionProvider characterInteractionProvider,IAssistantsInteractionProvider assistantsInteractionProvider)
		{
			if (characterInteractionProvider == null)
				return;
			
			this.characterInteractionProvider = characterInteractionProvider;
			this.assistantsInteractionProvider = assistantsInteractionProvider;

			characterInteractionProvider.onCharacterSelected += OnCharacterSelected;
			characterInteractionProvider.onCharacterDeselected += OnCharacterDeselected;
		}
		
		/// <summary>
		/// Only ids known as assistants are handled. The view is filled before the panel is
		/// activated.
		/// </summary>
		private void OnCharacterSelected(int id,  IPersonInfo personinfo)
		{
			PersonAssistantData assistantInfo = assistantsInteractionProvider.GetAssistantData(id);
			if (assistantInfo == null)
				return;

			selectedPersonId = id;
			UpdateView (assistantInfo);
			gameObject.SetActive (true);
		}
		
		/// <summary>
		/// The portrait is deactivated but kept, and UpdateView deactivates and replaces it on the
		/// next selection.
		/// </summary>
		private void OnCharacterDeselected(int id)
		{
			if (id != selectedPersonId)
				return;
			
			gameObject.SetActive (false);

			if(portraitObject!=null)portraitObject.SetActive(false);
		}
		
		private void OnAssistantChangeState(PersonAssistantData assistantInfo)
		{
			// Only the selected assistant's changes refresh the panel; before Init none is selected.
			if (characterInteractionProvider != null && assistantInfo.id == selectedPersonId)
				UpdateView (assistantInfo);
		}
		
		private void UpdateView(PersonAssistantData assistantInfo)
		{
			genericView.SetText("assistantName",assistantInfo.name);
			
			// All state children are hidden, then the one named after the enum value, such as
			// "Workout", is shown.
			genericView.SetActiveChildren ("stateDetailsRoot", false);
			genericView.GetTransform ("stateDetailsRoot").FindChild (assistantInfo.assistantState.ToString ()).gameObject.SetActive (true);

			genericView.SetActive ("detailsBtn", assistantInfo.assistantState != AssistantState.Idle);
			genericView.SetActive ("assignBtn", assistantInfo.assistantState == AssistantState.Idle);

			// In WorkMax the button text uses the "idCollect" key; every other state uses the
			// details key.
			genericView.SetText ("detailBtnText", Loc.Get(assistantInfo.assistantState!=AssistantState.WorkMax? "assistantPanelDetailsButton":"idCollect"));

			if (portraitHolder != null)
			{
				if(portraitObject != null)
				{
					portraitObject.SetActive(false);
					portraitObject =  null;
				}

				Bounds bounds;
				var portraitObj = characterInteractionProvider.GetPortraitForCharacter(assistantInfo.id, out bounds);
				if (portraitObj != null)
				{
					portraitObj.transform.SetParent(portraitHolder, false);
					portraitObj.SetActive(true);
					portraitObject = portraitObj;
				}
			}

			VisitorQuestLogic levelUprequest = assistantInfo.levelUpQuest;
			switch (assistantInfo.assistantState)
			{
			case AssistantState.Idle:
				genericView.SetText("assistantStateDescription",Loc.Get("assistantPanelDescriptionIdle"));
				break;
			case AssistantState.Workout:
				genericView.SetText("assistantStateDescription",Loc.Get("assistantPanelDescriptionTrain"));
				HUDAssistantPanelIcon  workoutTaskIcon = genericView.GetComponent<HUDAssistantPanelIcon>("workoutTaskIcon");
				workoutTaskIcon.done = false;
				// The sprite comes from the exercise's icon index. The time shown is the remaining
				// span from now (UTC) until the exercise ends.
				workoutTaskIcon.exerciseSprite = SingletonResource<GUICollections>.instance.exerciseSpritesList.array[assistantInfo.workoutExercise.icon];
				workoutTaskIcon.tier = assistantInfo.workoutExercise.tier;
				workoutTaskIcon.txtCount = string.Empty;
				workoutTaskIcon.txtTaskTime = PrintHelper.GetTimeString(assistantInfo.exerciseEndTime - DateTime.UtcNow);
				break;
			
			case AssistantState.WorkoutIdle:
				genericView.SetText("assistantStateDescription",Loc.Get("assistantPanelDescriptionTrain"));			
			
				// Takes the first three incomplete objectives in quest order. For example, with
				// objectives A done, B, C, D and E open, B, C and D are shown.
				List<VisitorQuestObjectiveData> objectivesList  = levelUprequest.objectives.Where(i=>!i.completed).Take(3).Select(o=>o.GetData()).ToList();		
				SetObjectivesToList(workoutIdleObjectivesList,objectivesList);
			
				break;

			case AssistantState.WorkoutSentenced:
				genericView.SetText("assistantStateDescription",Loc.Get("assistantPanelDescriptionTrain"));
				break;

			case AssistantState.Work:
				genericView.SetText("assistantStateDescription",Loc.Get("assistantPanelDescriptionWork"));
				genericView.SetText("assistentCoinsReward",assistantsInteractionProvider.GetCollectedCoinsReward(assistantInfo.id).ToString());
				break;
			case AssistantState.WorkMax:
				genericView.SetText("assistantStateDescription",Loc.Get("assistantPanelDescriptionWork"));
				genericView.SetText("assistentCoinsRewardMax",assistantsInteractionProvider.GetCollectedCoinsReward(assistantInfo.id).ToString());
				break;
			// States not listed above get this fixed text.
			default:
				genericView.SetText("assistantStateDescription","Wrong assistant state");
				break;
			}
			
			 
		}
		
        /// <summary>
        /// Resizes the list to the number of objectives, then fills each item in order. Objectives
        /// with an exercise use its sprite and tier. Those without one use a state sprite chosen by
        /// exercise type and tier -1. Progress 2 of 5 shows "2/5"; 5 of 5, or more, marks the item
        /// completed with empty text.
        /// </summary>
        private void SetObjectivesToList(AssistantDetailsObjectiveList objectivesList, List<VisitorQuestObjectiveData> objectives)
		{
			objectivesList.UpdateItemsCount (objectives.Count ());
			for (int i=0; i<objectives.Count; i++)
			{				
				AssistantDetailsObjectiveItem item = objectivesList[i];

				VisitorQuestObjectiveData data = objectives[i];
				if (data.exercise != null)
				{
					item.exerciseIcon =SingletonResource<GUICollections>.instance.exerciseSpritesList.array[data.exercise.icon];
					item.tier = data.exercise.tier ;
				}
				else
				{
					item.exerciseIcon =SingletonResource<GUICollections>.instance.stateSpritesList.array[GUICollections.GetIconIdxForExerciseType(data.exerciseType)];
					item.tier = -1;
				}

				if (data.iterationsDone >= data.iterationsGoal)
				{
					item.isCompleted = true;
					item.countTxt = "";
				}
				else 
				{
					item.isCompleted = false;
					item.countTxt = string.Format("{0}/{1}",data.iterationsDone,data.iterationsGoal);
				}
			}
		}
		
	}
}
