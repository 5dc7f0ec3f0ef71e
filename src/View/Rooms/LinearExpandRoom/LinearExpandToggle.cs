/*
 * Chooses a Mode for this object from the room's expand level and applies it. The AutoHider is on
 * only while the room is active and the mode is AutoHide or AutoHideInactive. The inactive modes
 * swap in a material policy, and AlwaysHide deactivates the object. The sibling components are
 * looked up when first needed and then cached. replacedMaterials records whether a swap is in
 * place, so materials are reset only once.
 */
using UnityEngine;

using InspectorHelpers;

namespace View.Rooms.LinearExpandRoom
{
	/// <summary>
	/// Helper component for the Rooms. Handles either autohiding or showing/hiding geometry based on the level of expansion of the room.
	/// </summary>
	[AddComponentMenu( "Kingdom/View/Rooms/Linear Expand Room/Linear Expand Toggle" )]
	[DisallowMultipleComponent]
	public class LinearExpandToggle : MonoBehaviour
	{
		public enum Mode
		{
			AlwaysShow,
			AlwaysHide,
			AutoHide,
			ShowInactive,
			AutoHideInactive,
		}
		
		#region Inspector
		[ReorderableList]
		public Mode[] expandLevelsModes;
		#endregion
		
		View.Actions.MaterialsReplacement cachedMaterialsReplacement;
		AutoHider cachedAutoHider;
		bool replacedMaterials = false;
		
		View.Actions.MaterialsReplacement materialsReplacement
		{
			get
			{
				if ( cachedMaterialsReplacement == null ) cachedMaterialsReplacement = GetComponent<View.Actions.MaterialsReplacement>();
				return cachedMaterialsReplacement;
			}
		}
		
		AutoHider autoHider
		{
			get
			{
				if ( cachedAutoHider == null ) cachedAutoHider = GetComponent<AutoHider>();
				return cachedAutoHider;
			}
		}
		
		public void SetToggleState( int expandLevel, bool active, string inactiveMaterialReplacementPolicyName, CustomAssets.MaterialsReplacementPolicy materialsReplacementPolicy = null )
		{
			if ( expandLevelsModes != null && expandLevelsModes.Length > 0 )
			{
				// A level past the end of the array uses the last entry; for example, three modes
				// and level 5 use index 2. A null or empty array makes the whole call do nothing.
				Mode mode = expandLevelsModes[expandLevel >= expandLevelsModes.Length ? expandLevelsModes.Length - 1 : expandLevel];
				if ( autoHider != null )
				{
					// When the room is inactive, the auto hider is always turned off.
					autoHider.enabled = active && ( mode == Mode.AutoHide || mode == Mode.AutoHideInactive );
				}
				// Without a policy, the component and a non-empty name, materials are left exactly
				// as they are.
				if ( materialsReplacementPolicy != null && materialsReplacement != null && inactiveMaterialReplacementPolicyName != null && inactiveMaterialReplacementPolicyName != string.Empty )
				{
					if ( mode == Mode.AutoHideInactive || mode == Mode.ShowInactive )
					{
						materialsReplacement.ReplaceMaterials( inactiveMaterialReplacementPolicyName, materialsReplacementPolicy );
						replacedMaterials = true;
					}
					else
					{
						// Materials are reset only if an earlier call swapped them, so repeated
						// calls in a normal mode do nothing.
						if ( replacedMaterials )
						{
							materialsReplacement.ResetBackMaterials();
							replacedMaterials = false;
						}
					}
				}
				bool visible = mode != Mode.AlwaysHide;
				// Only AlwaysHide hides the object; every other mode leaves it active.
				if ( gameObject.activeSelf != visible ) gameObject.SetActive( visible );
			}
		}
	}
}
