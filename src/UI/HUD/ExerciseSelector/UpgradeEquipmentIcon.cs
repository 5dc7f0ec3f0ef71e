/*
 * Shows the equipment upgrade button in one of several states: hidden entirely, or with a locked,
 * available or full overlay. It also shows the current upgrade level as stars and the profile
 * level required for the next upgrade. The selector panel calls SetStates and routes clicks
 * through itemButton.
 */
using UnityEngine;
using Core;
using Core.Assets;
using Data;
using View.UI.Base;
using View.UI.HUD;
using Logic;
using Data.Estate.Upgrades;

namespace UI.HUD.ExerciseSelector
{
	[AddComponentMenu("Kingdom/View/UI/HUD/Exercise Selector/Upgrade Equipment Icon")]
	[DisallowMultipleComponent]
	public class UpgradeEquipmentIcon : UIGenericMonoBehaviour
    {
		void Awake()
		{
		}

		public UIGenericViewItem itemButton { get { return genericView.GetComponent<UIGenericViewItem>("Button"); } }

		protected bool activeUpgradeAvailable { set {  genericView.SetActive("UpgradeAvailable", value);  } }
		protected bool activeUpgradeLocked { set {  genericView.SetActive("UpgradeLocked", value);  } }
		protected bool activeUpgradeFull { set {  genericView.SetActive("UpgradeFull", value);  } }

		protected StarsIcon stars { get { return genericView.GetComponent<StarsIcon>("Stars");   }  } 
		protected string txtLevelRequired { set { genericView.SetText("LevelRequired", value);  }  } 

		public void SetStates(UpgradeAvailabilityState state, int currentUpgradeLevel, int nextUpgradeProfileLevel)
		{
			// FeatureUnavailable hides the whole icon; the other states show it with one overlay.
			if(state == UpgradeAvailabilityState.FeatureUnavailable)
			{
				gameObject.SetActive(false);
				return;
			}
			if(gameObject.activeSelf == false) gameObject.SetActive(true);

			// EquipmentLocked and FeatureAvailable both show the locked overlay. Each flag is
			// assigned on every call, so overlays left over from a previous state are cleared.
			activeUpgradeLocked  = state == UpgradeAvailabilityState.EquipmentLocked || state == UpgradeAvailabilityState.FeatureAvailable;
			activeUpgradeAvailable  = state == UpgradeAvailabilityState.EquipmentAvailable;
			activeUpgradeFull  = state == UpgradeAvailabilityState.EquipmentFull;
				
			// Stars show the current level; the label shows the required profile level as a plain
			// number, for example 12 becomes "12".
			stars.level = currentUpgradeLevel;
			txtLevelRequired = nextUpgradeProfileLevel.ToString();

		}
    }
}
