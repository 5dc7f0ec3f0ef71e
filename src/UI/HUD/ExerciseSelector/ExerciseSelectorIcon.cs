/*
 * Exposes the named widgets of one exercise slot, looked up by key through genericView, as
 * write-only setters and component getters. The owning panel fills the slot and switches it
 * between clickable and locked with activeMode, which also toggles the hide-button overlay and the
 * button outlines.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;
using Core;
using Core.Assets;
using Core.EventSystem;
using Logic;
using UnityEngine.Events;
using View.UI.Base;
using Data.Person;
using Data.Estate;
using Data.Estate.Upgrades;
using View.UI.HUD;

namespace UI.HUD.ExerciseSelector
{
	[AddComponentMenu("Kingdom/View/UI/HUD/Exercise Selector/Exercise Selector Icon")]
	[DisallowMultipleComponent]
	public class ExerciseSelectorIcon : UIGenericMonoBehaviour
    {
		void Awake()
		{
		}

		public Sprite spriteExerciseIcon { set { genericView.SetSprite("ExerciseIcon", value); } }
		public Sprite spriteExerciseLevelIcon { set { genericView.SetSprite("ExerciseLevelIcon", value); } }

		public string txtDuration { set { genericView.SetText("Duration", value); } }

		public StatsGrid statsGrid { get { return genericView.GetComponent<StatsGrid>("StatsGrid"); } }

		public StarsIcon stars { get { return genericView.GetComponent<StarsIcon>("Stars"); } }

		public UIGenericViewItem itemButton { get { return genericView.GetComponent<UIGenericViewItem>("Button"); } }

		public UIGenericViewItem itemHideButton { get { return genericView.GetComponent<UIGenericViewItem>("HideButton"); } }

		public bool activeHideButton { set { genericView.SetActive("HideButton", value); }}

		/// <summary>
		/// True makes the button clickable with its outlines on and hides the hide button; false
		/// does the reverse, so the hide button only shows while the slot is locked.
		/// </summary>
		public bool activeMode 
		{
			set 
			{
				itemButton.GetComponent<Button>().interactable = value;
				activeHideButton = !value;
				var outlines = itemButton.GetComponentsInChildren<Outline>();
				foreach(var outline in outlines) outline.enabled = value;
			}
		}
    }
}
