/*
 * Fills a sliding panel for a workstation: its localized name and up to three exercise slots, each
 * with icon, duration and its first two sorted stats. It also drives an upgrade button.
 * UpdateIcons shows or hides slots to match the estate type's exercise array. SetActiveMode locks
 * or unlocks every slot at once. Clicking a locked slot's hide button shows the select-client
 * message, and both UpdateIcons and SetActiveMode hide it again. Selection and upgrade clicks are
 * routed to the slots' and upgrade icon's buttons through custom event accessors.
 */
using System;
using UnityEngine;
using Data;
using Data.Estate;
using Data.Person;
using Core;
using Core.Assets;
using Core.EventSystem;
using Logic;
using Logic.Quests;
using View;
using View.UI;
using View.UI.Base;
using Data.Estate.Upgrades;

namespace UI.HUD.ExerciseSelector
{
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/View/UI/HUD/Exercise Selector/Exercise Selector Panel")]
	public class ExerciseSelectorPanel : SlidingPanel
    {
		void Awake()
		{
		}

		/// <summary>
		/// Runs the base Start first, then wires every slot's hide button to the shared handler
		/// that shows the select-client message.
		/// </summary>
		new protected void Start()
		{
			base.Start();

			exercise1.itemHideButton.SetButtonCallback (OnHideButtonClick);
			exercise2.itemHideButton.SetButtonCallback (OnHideButtonClick);
			exercise3.itemHideButton.SetButtonCallback (OnHideButtonClick);
		}

		public string txtWorkstationName { set { genericView.SetText("WorkstationName", value); } }

		public string txtSelectClientMessage { set { genericView.SetText("SelectClientMessage", value); } }
		
		public bool activeSelectClientMessage { set {  genericView.SetActive("SelectClientMessage", value);  } }

		public ExerciseSelectorIcon exercise1 { get { return genericView.GetComponent<ExerciseSelectorIcon>("Exercise1"); } }
		public ExerciseSelectorIcon exercise2 { get { return genericView.GetComponent<ExerciseSelectorIcon>("Exercise2"); } }
		public ExerciseSelectorIcon exercise3 { get { return genericView.GetComponent<ExerciseSelectorIcon>("Exercise3"); } }

		public UpgradeEquipmentIcon upgrade { get { return genericView.GetComponent<UpgradeEquipmentIcon>("UpgradeButton"); } }

		/// <summary>
		/// Adding a handler sets it as the button callback. Removing ignores the handler passed and
		/// resets the button's callback.
		/// </summary>
		public event Action exercise1SelectHandler { add { exercise1.itemButton.SetButtonCallback(value); } remove { exercise1.itemButton.ResetButtonCallback(); } }
		public event Action exercise2SelectHandler { add { exercise2.itemButton.SetButtonCallback(value); } remove { exercise2.itemButton.ResetButtonCallback(); } }
		public event Action exercise3SelectHandler { add { exercise3.itemButton.SetButtonCallback(value); } remove { exercise3.itemButton.ResetButtonCallback(); } }
		
		public event Action upgradeButtonHandler { add { upgrade.itemButton.SetButtonCallback(value); } remove { upgrade.itemButton.ResetButtonCallback(); } }

		public ExerciseSelectorIcon this[int index] { get { return GetExerciseSelectorIcon(index); } }

		/// <summary>
		/// Null when the shared collection has no exercise sprite list; UpdateIcon then leaves the
		/// slot's icon sprite as it was.
		/// </summary>
		private UnityEngine.Sprite[] exerciseSprites { get { return SingletonResource<GUICollections>.instance.exerciseSpritesList == null ? null : SingletonResource<GUICollections>.instance.exerciseSpritesList.array;	} }

		/// <summary>
		/// Maps 0, 1 and 2 to the three slots; any other index gives null, which the loops below
		/// use as their stop condition.
		/// </summary>
		public ExerciseSelectorIcon GetExerciseSelectorIcon(int idx)
		{
			switch (idx)
			{
			case 0: return exercise1;
			case 1: return exercise2;
			case 2: return exercise3;
			default: return null;
			}
		}

		public void UpdateIcons(EstateType estateType)
		{
			// Localizing
			activeSelectClientMessage = false;
			txtWorkstationName = Loc.Get(estateType.locNameId);

			// Exercises
			ExerciseSelectorIcon icon;
			// Stops at the first null slot, so it visits indices 0 to 2. For example, with two
			// exercises slots 0 and 1 are shown and filled, and slot 2 is hidden. A null entry in
			// the array also hides its slot.
			for (int i = 0; (icon = GetExerciseSelectorIcon(i)) != null; i++)
			{
				if (i < estateType.exercises.Length && estateType.exercises[i] != null)
				{
					if (icon.gameObject.activeSelf == false) icon.gameObject.SetActive(true);
					UpdateIcon(icon, estateType, estateType.exercises[i], exerciseSprites);
				}
				else
				{
					icon.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Applies the same mode to all three slots and hides the select-client message that a
		/// hide-button click may have shown.
		/// </summary>
		public  void SetActiveMode(bool value)
		{
			ExerciseSelectorIcon icon;
			for (int i = 0; (icon = GetExerciseSelectorIcon(i)) != null; i++)
				icon.activeMode = value;
			activeSelectClientMessage = false;
			
		}

		public void SetUpgradeStates(UpgradeAvailabilityState state, int currentUpgradeLevel, int nextUpgradeProfileLevel)
		{
			upgrade.SetStates(state,currentUpgradeLevel,nextUpgradeProfileLevel);
		}

		/// <summary>
		/// Static, so it works only on the slot it is given and the shared GUI collections.
		/// </summary>
		private static void UpdateIcon(ExerciseSelectorIcon icon, EstateType estateType, Exercise exercise, Sprite[] exerciseSprites)
		{
			var textIcons = SingletonResource<GUICollections>.instance.textIconsSmallLibrary;

			// Exercise icon
			if (exerciseSprites != null && exercise.icon >= 0 && exercise.icon < exerciseSprites.Length)
			{
				icon.spriteExerciseIcon = exerciseSprites[exercise.icon];
			}

			// Exercise duration
			icon.txtDuration = PrintHelper.GetShortTimeString(exercise.duration);

			// The first sorted stat is always shown. The second is shown only when its value is
			// above zero: a value of 0 hides the second grid cell. The code reads two entries, so
			// GetSorted must return at least two.
			var values = exercise.stats.GetSorted();
			var statIcon0 = icon.statsGrid[0];
			if (statIcon0.gameObject.activeSelf == false) statIcon0.gameObject.SetActive(true);
			statIcon0.spriteStatIcon = textIcons.GetStatIcon(values[0].statIndex);
			statIcon0.txtStatAmount = values[0].statValue.ToString();
			var statIcon1 = icon.statsGrid[1];
			if (values[1].statValue > 0)
			{
				if (statIcon1.gameObject.activeSelf == false) statIcon1.gameObject.SetActive(true);
				statIcon1.spriteStatIcon = textIcons.GetStatIcon(values[1].statIndex);
				statIcon1.txtStatAmount = values[1].statValue.ToString();
			}
			else
			{
				statIcon1.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Reached only through a hide button, which is visible only while the slots are locked.
		/// </summary>
		private void OnHideButtonClick()
		{
			activeSelectClientMessage = true;
		}

    }
}
