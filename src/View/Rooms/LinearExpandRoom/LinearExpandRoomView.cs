/*
 * Extends the room view so that the room's expand level drives child toggles, overhead icon
 * anchors and camera targets. Awake collects every LinearExpandToggle below the object, and
 * SetActiveState and SetNewSize then pass the current expandLevel and isActivated to each one. To
 * find named anchors, level zero uses the room's own transform, and a higher level n uses
 * partRoots[n - 1]. The unlock_look child gives the camera target and the icon attachment child
 * gives the anchor for the overhead icons. SetNewSize re-anchors the icons from the level it is
 * given before it calls the base method.
 */
using UnityEngine;

using InspectorHelpers;

namespace View.Rooms.LinearExpandRoom
{
	/// <summary>
	/// Room View component with support of linear expansion of the room and expand toggle logic.
	/// </summary>
	[AddComponentMenu( "Kingdom/View/Rooms/Linear Expand Room/Linear Expand Room View" )]
	[DisallowMultipleComponent]
	[RequireComponent( typeof( RoomConductor ) )]
	public class LinearExpandRoomView : RoomView
	{
		/// <summary>
		/// The scene name reference for room navigation lookups.
		/// </summary>
		static readonly string unlockLookObjectName = "unlock_look";
		/// <summary>
		/// The scene name reference for room navigation lookups.
		/// </summary>
		static readonly string homeLookObjectName = "home_look";
		
		#region Inspector
		/// <summary>
		/// Optionally set references to the Transforms that hold all the geometry for the accompanying room parts.
		/// The order of the list is the same as the backing data, meaning index zero should be the base room and
		/// subsequent roots should be included in order.
		/// </summary>
		[Header( "Room parts settings" )]
		public Transform[] partRoots;
		public CustomAssets.MaterialsReplacementPolicy expandTogglesMaterialsReplacementPolicy;
		public string expandToggleInactivePolicyName;
		public Sprite[] expandAvailableIcons = new Sprite[0];
		#endregion
		
		/// <summary>
		/// Filled in Awake with inactive children included, so hidden toggles can be shown again
		/// later; it is null until Awake runs, and UpdateExpandToggles checks for that.
		/// </summary>
		LinearExpandToggle[] linearExpandToggles;
		public override Vector3 homeFocusPosition
		{
			get
			{
				// FindChild looks only at direct children, so home_look must sit right under the
				// room; if it is missing, the room's own position is used.
				Transform look = transform.FindChild( homeLookObjectName );
				return ( look != null ) ? look.transform.position : transform.position;
			}
		}
		
		#region Unity
		protected void Awake()
		{
			base.Awake();
			linearExpandToggles = GetComponentsInChildren<LinearExpandToggle>( true );
		}
		#endregion
		
		public override void SetActiveState( bool state )
		{
			base.SetActiveState( state );
			
			// These refreshes run after the base call and use the value isActivated has at that
			// point.
			UpdateExpandToggles();
			UpdateActiveRoomToggles( this.isActivated );
			if ( expandOverheadIcon != null && expandOverheadIcon.icon != null )
			{
				// An icon keeps following its anchor only while the room is active or still at
				// level zero; otherwise its provider is turned off.
				expandOverheadIcon.icon.worldPositionProvider.enabled = isActivated || expandLevel == 0;
			}
			if ( expandPendingOverheadIcon != null && expandPendingOverheadIcon.icon != null )
			{
				expandPendingOverheadIcon.icon.worldPositionProvider.enabled = isActivated || expandLevel == 0;
			}
		}
		
		public override void SetNewSize( int expandLevel, Data.Room.RoomCoordinates newSize, bool[] unlockedBlocks, bool animate )
		{
			UpdateExpandOverheadIconsPosition( expandLevel );
			base.SetNewSize( expandLevel, newSize, unlockedBlocks, animate );
			UpdateExpandToggles();
			UpdateActiveRoomToggles( this.isActivated );
		}
		
		public override void TransitionToUnlockedRoom( int initialExpandStage )
		{
			// Picks the root of the part before the current level: level 0 gives this transform,
			// level 2 gives partRoots[1], and level 4 with three roots gives null, which falls
			// through to the base transition.
			Transform prevRoot = ( expandLevel <= 0 ) ? transform : ( expandLevel - 1 >= partRoots.Length ? null : partRoots[expandLevel - 1] );
			if ( prevRoot != null )
			{
				Transform unlockLookT = prevRoot.FindChild( unlockLookObjectName );
				if ( unlockLookT != null )
				{
					TransitionCameraTo( unlockLookT.position );
					// Returning here skips the base transition, so the camera goes only to the
					// unlock_look point.
					return;
				}
			}
			base.TransitionToUnlockedRoom( initialExpandStage );
		}
		
		public override void StartExpand()
		{
			// Any state not listed here does nothing.
			switch ( expandAvailabilityState )
			{
				case ExpandAvailabilityState.ExpandAvailable:
				case ExpandAvailabilityState.ExpandPending:
				case ExpandAvailabilityState.ExpandComplete:
					// At level zero the room transition starts; at any higher level an unlock is
					// requested instead.
					if ( expandLevel == 0 )
					{
						StartTransitionToRoom();
					}
					else
					{
						RequestUnlock();
					}
					break;
			}
		}
		
		void UpdateExpandOverheadIconsPosition( int expandLevel )
		{
			// Does nothing unless at least one overhead icon has an instance.
			if ( ( expandOverheadIcon != null && expandOverheadIcon.instance != null )
				|| ( expandPendingOverheadIcon != null && expandPendingOverheadIcon.instance != null )
				)
			{
				Transform prevRoot = ( expandLevel <= 0 ) ? transform : ( expandLevel - 1 >= partRoots.Length ? null : partRoots[expandLevel - 1] );
				if ( prevRoot != null )
				{
					Transform reachPointT = prevRoot.FindChild( RoomView.iconAttachmentObjectName );
					if ( reachPointT != null )
					{
						if ( expandOverheadIcon != null && expandOverheadIcon.icon != null )
						{
							// Each call makes a new provider bound to the reach point and replaces
							// the old one.
							expandOverheadIcon.icon.worldPositionProvider = new View.UI.OverheadUI.DynamicWorldPositionProvider( reachPointT, true );
							expandOverheadIcon.icon.worldPositionProvider.enabled = isActivated || expandLevel == 0;
						}
						if ( expandPendingOverheadIcon != null && expandPendingOverheadIcon.icon != null )
						{
							expandPendingOverheadIcon.icon.worldPositionProvider = new View.UI.OverheadUI.DynamicWorldPositionProvider( reachPointT, true );
							expandPendingOverheadIcon.icon.worldPositionProvider.enabled = isActivated || expandLevel == 0;
						}
						return;
					}
				}
				// If no anchor is found, the existing providers are turned off, so they do not
				// stay on an old anchor.
				if ( expandOverheadIcon != null && expandOverheadIcon.icon != null && expandOverheadIcon.icon.worldPositionProvider != null ) expandOverheadIcon.icon.worldPositionProvider.enabled = false;
				if ( expandPendingOverheadIcon != null && expandPendingOverheadIcon.icon != null && expandPendingOverheadIcon.icon.worldPositionProvider != null ) expandPendingOverheadIcon.icon.worldPositionProvider.enabled = false;
			}
		}
		
		void UpdateExpandToggles()
		{
			if ( linearExpandToggles != null )
			{
				foreach( LinearExpandToggle linearExpandToggle in linearExpandToggles )
				{
					linearExpandToggle.SetToggleState( expandLevel, this.isActivated, expandToggleInactivePolicyName, expandTogglesMaterialsReplacementPolicy );
				}
			}
		}
	}
}
