/*
 * Builds a room's visible geometry from a grid of square blocks, each locked or unlocked, and
 * answers block-aware queries for camera focus, random character points and equipment placement.
 * Block state lives in blocksRuntimeData: UpdateRuntimeBlocksData fills it from the unlock flags
 * passed to SetNewSize, or from per-block debug flags at Start. RebuildRoom then discards the
 * previous children of the "_Blocks" object and instantiates floors, roofs, walls, corners,
 * locked-block fillers and expand markers, chosen from each block's neighbours. Expansion runs
 * from StartExpand, which shows the markers, through a marker click in OnExpandBlockClicked to
 * RequestStartExpand, and ends in ExpandEnded, which restores and hides them. Both block arrays
 * use the square-shell index from GetBlockIdxForRoomCoordinates.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using APIExtensions;
using Data;
using Data.Room;
using UnityEngine;
using UnityEngine.EventSystems;
using View.CameraHelpers;
using UnityEngine.SceneManagement;
using View.EventHelpers;
using Random = UnityEngine.Random;

namespace View.Rooms.BlockGridRoom
{
	/// <summary>
	/// Runs in edit mode too, so Awake and Start only touch runtime state when
	/// Application.isPlaying is true. Rebuilding and sprite caching happen through SetNewSize.
	/// </summary>
	[ExecuteInEditMode]
	[RequireComponent(typeof(RoomConductor))]
	[AddComponentMenu("Kingdom/View/Rooms/Block Grid Room/Block Grid Room View")]
	[DisallowMultipleComponent]
	public class BlockGridRoomView: RoomView
	{
		/// <summary>
		/// One entry per block, indexed in the same shell order as blocksRuntimeData rather than
		/// row by row. Awake sizes it to maxDimensions.x * maxDimensions.y when it is unassigned.
		/// </summary>
		[Header("Room blocks setup")]
		[InspectorHelpers.ReorderableList]
		[Tooltip("Maximum size in a number of blocks by each side")]
		public BlockSetupInfo[] blocksSetup;
		[Header("Room blocks parts setup")]
		public PrefabWithVariations roomPartCornerInwardPrefabs;
		public PrefabWithVariations roomPartCornerOutwardPrefabs;
		public PrefabWithVariations roomPartFloorPrefabs;
		public PrefabWithVariations roomPartRoofPrefabs;
		public PrefabWithVariations roomPartWallCenterPrefabs;
		public PrefabWithVariations roomPartWallSidePrefabs;
		public PrefabWithVariations roomPartLockedFarBlockPrefab;
		public PrefabWithVariations roomPartLockedNearBlockPrefab;
		public UnityEngine.GameObject roomPartExpandMarkerPrefab;
		public UnityEngine.GameObject roomPartExpandSideMarkerPrefab;
		[Header("Expand marker material replacement settings.")]
		public CustomAssets.MaterialsReplacementPolicy expandMarkerMaterialsReplacementPolicy;
		/// <summary>
		/// Expand marker materials are swapped only when the policy is set and this name is
		/// non-empty. ExpandEnded checks the same condition before restoring them.
		/// </summary>
		public string selectedExpandMarkerMaterialsReplacementPolicyName;
		/// <summary>
		/// Used by CalculateRotationVariativity. With the defaults 1 and 3, block i gets rotation i
		/// % 3, so only North, East and South occur out of the four.
		/// </summary>
		public int rotationVariativityMultiplier = 1;
		public int rotationVariativityModulus = 3;

		/// <summary>
		/// Name of the child object that holds all generated blocks. CleanupBlocksRoot finds it by
		/// this name and creates it when it is absent.
		/// </summary>
		private static readonly string roomBlocksObjectName = "_Blocks";
		private static readonly Quaternion rotationNorth = Quaternion.AngleAxis(0f, Vector3.up);
		private static readonly Quaternion rotationEast = Quaternion.AngleAxis(90f, Vector3.up);
		private static readonly Quaternion rotationSouth = Quaternion.AngleAxis(180f, Vector3.up);
		private static readonly Quaternion rotationWest = Quaternion.AngleAxis(270f, Vector3.up);
		/// <summary>
		/// Ordered North, East, South, West to match siblingBlocksSides, so rotationAngles[s] turns
		/// a part to face side s.
		/// </summary>
		private static readonly Quaternion[] rotationAngles = new[] { rotationNorth, rotationEast, rotationSouth, rotationWest };

		private static readonly BlockSides[] siblingBlocksSides = new[] { BlockSides.North, BlockSides.East, BlockSides.South, BlockSides.West };
		/// <summary>
		/// Corner s is the corner lying counter-clockwise of side s: NorthWest for North, NorthEast
		/// for East, and so on. RebuildRoom relies on this pairing for its corner tests.
		/// </summary>
		private static readonly BlockSides[] siblingBlocksCorners = new[] { BlockSides.NorthWest, BlockSides.NorthEast, BlockSides.SouthEast, BlockSides.SouthWest };
		
		/// <summary>
		/// Values 0 to 7 run clockwise from North. Loops cast int counters to this enum to visit
		/// all eight neighbours.
		/// </summary>
		public enum BlockSides { North, NorthEast, East, SouthEast, South, SouthWest, West, NorthWest }

		/// <summary>
		/// Per-block state rebuilt by UpdateRuntimeBlocksData and RebuildRoom. The placeholder form
		/// (-1, -1) with unlocked false stands for a neighbour outside the grid.
		/// </summary>
		public struct BlockRuntimeData
		{
			public bool unlocked;
			public Data.Room.RoomCoordinates blockCoords;
			/// <summary>
			/// Set only for locked blocks that received markers while playing; it stays null
			/// otherwise. StartExpand, ExpandEnded and OnExpandBlockClicked skip null entries.
			/// </summary>
			public UnityEngine.GameObject[] expandMarkers;
			public BlockRuntimeData(Data.Room.RoomCoordinates blockCoords, bool unlocked) {
				this.blockCoords = blockCoords;
				this.unlocked = unlocked;
				this.expandMarkers = null;
			}
		}

		[Serializable]
		public struct PrefabWithVariations
		{
			public UnityEngine.GameObject[] prefabs;
			public int multiplier;
			public int modulus;
			public int shift;

			/// <summary>
			/// Multiplies, then reduces by modulus, then adds shift and wraps by the prefab count.
			/// Example: three prefabs, multiplier 2, modulus 5, shift 1 and input 4 give 8, then 3,
			/// then (3 + 1) % 3 = 1. A zero multiplier or modulus skips that step, and an empty or
			/// null list yields null.
			/// </summary>
			public UnityEngine.GameObject GetVariation(int inputIndex) {
				UnityEngine.GameObject output;
				if(prefabs != null && prefabs.Length > 0) {
					if(multiplier > 0)
						inputIndex = inputIndex * multiplier;
					if(modulus > 0)
						inputIndex %= modulus;
					output = prefabs[(inputIndex + shift) % prefabs.Length];
				}
				else
					output = null;
				return output;
			}
		}

		[Serializable]
		public struct BlockSetupInfo
		{
			/// <summary>
			/// Sides and corners whose walls already exist in the authored scene. RebuildRoom skips
			/// centre walls listed by side, and side walls and corners listed by corner.
			/// </summary>
			public BlockSides[] premadeSides;
			public bool premadeRoof;
			public bool premadeFloor;
			/// <summary>
			/// Unlock flag used only when UpdateRuntimeBlocksData gets no unlock array, as at
			/// Start.
			/// </summary>
			public bool debugUnlocked;
		}
		/// <summary>
		/// Filter for FindRoomBlockClosestToPosition. LockedEdge looks at all eight neighbours and
		/// LockedSideOnly only at the four orthogonal ones.
		/// </summary>
		private enum FindRoomBlockMode {
			Any,
			LockedAny,
			LockedEdge,
			LockedSideOnly,
			Unlocked
		}

		/// <summary>
		/// Objects tagged as roof anywhere under this transform, gathered after each rebuild. They
		/// are hidden while the room is active.
		/// </summary>
		private UnityEngine.GameObject[] roofObjects;

		private BlockRuntimeData[] blocksRuntimeData;
		private Transform blocksRoot;

		private TiledSpriteRenderer[] floorSpriteRenderers;
		private TiledSpriteRenderer[] wallSpriteRenderers;
		/// <summary>
		/// Last sprites applied, so SetNewSize can put them onto the renderers a rebuild creates
		/// anew.
		/// </summary>
		private Sprite lastWallSprite;
		private Sprite lastFloorSprite;
		/// <summary>
		/// Scene created on demand by CleanupBlocksRoot to hold discarded children. It is reset to
		/// null before that scene is unloaded, so each cleanup starts fresh.
		/// </summary>
		private Scene? dummyScenePlayMode = null;

		/// <summary>
		/// Centre of the unlocked block nearest the camera's look-at point. It falls back to the
		/// base position when there is no CameraController or no unlocked block.
		/// </summary>
		public override Vector3 homeFocusPosition {
			get {
				CameraController camController = Camera.main.GetComponent<CameraController>();
				if(camController != null) {
					Vector3 focusPoint = camController.GetLookAtPoint();
					int blockIdx = FindRoomBlockClosestToPosition(focusPoint, FindRoomBlockMode.Unlocked);
					if(blockIdx >= 0) {
						return GetBlockCenterWorldPosition(blockIdx);
					}
				}
				return base.homeFocusPosition;
			}
		}

		private Data.Room.RoomCoordinates maxDimensions {
			get {
				// Without a conductor the grid is treated as a single block.
				return roomConductor != null ? roomConductor.roomSetupDataInfo.maxSizeInBlocks : Data.Room.RoomCoordinates.one;
			}
		}

		/// <summary>
		/// Steps one block toward a side or corner: North and South change y by -1 and +1, East and
		/// West change x by -1 and +1. The result may lie outside the grid, so callers check
		/// IsInConstraints before indexing.
		/// </summary>
		private static Data.Room.RoomCoordinates GetCoordinatesForSide(Data.Room.RoomCoordinates from, BlockSides side) {
			switch(side) {
				case BlockSides.North:
					return new Data.Room.RoomCoordinates(from.x, from.y - 1);
				case BlockSides.NorthEast:
					return new Data.Room.RoomCoordinates(from.x - 1, from.y - 1);
				case BlockSides.East:
					return new Data.Room.RoomCoordinates(from.x - 1, from.y);
				case BlockSides.SouthEast:
					return new Data.Room.RoomCoordinates(from.x - 1, from.y + 1);
				case BlockSides.South:
					return new Data.Room.RoomCoordinates(from.x, from.y + 1);
				case BlockSides.SouthWest:
					return new Data.Room.RoomCoordinates(from.x + 1, from.y + 1);
				case BlockSides.West:
					return new Data.Room.RoomCoordinates(from.x + 1, from.y);
				case BlockSides.NorthWest:
					return new Data.Room.RoomCoordinates(from.x + 1, from.y - 1);
			}
			return from;
		}

		/// <summary>
		/// For a square grid the indices form L-shaped shells: shell k holds indices k*k up to
		/// (k+1)*(k+1)-1. On a 3x3 grid, (1,0) gives 1, (1,1) gives 2, (0,1) gives 3 and (2,2)
		/// gives 6. The last term adds an offset when y exceeds maxSize.x - 1.
		/// </summary>
		private static int GetBlockIdxForRoomCoordinates(Data.Room.RoomCoordinates maxSize, Data.Room.RoomCoordinates coords) {
			int xClamped = Math.Min(maxSize.x - 1, coords.x);
			int yClamped = Math.Min(maxSize.y - 1, coords.y);
			int x = Math.Max(xClamped, yClamped);
			return Math.Min(maxSize.x - 1, x) * Math.Min(maxSize.x - 1, x) + Math.Min(maxSize.y - 1, coords.y) + (x - coords.x) + (maxSize.x - 2) * (coords.y - Math.Min(maxSize.x - 1, coords.y));
		}

		/// <summary>
		/// Centre of the block in the room's local space, mirrored on each axis the coordinate
		/// mapper flips. Example: block size 4 cells of 0.5 units gives 2 units per block, so block
		/// x = 1 lands at 1 * 2 + 1 = 3.
		/// </summary>
		private Vector3 GetBlockLocalPos(Data.Room.RoomCoordinates blockCoords) {
			float cellSizeInUnits = roomConductor.roomSetupDataInfo.blockSize * roomConductor.coordsMapper.cellSize;
			return new Vector3((blockCoords.x * cellSizeInUnits + cellSizeInUnits * 0.5f) * (!roomConductor.coordsMapper.flipX ? 1f : -1f), 0f, (blockCoords.y * cellSizeInUnits + cellSizeInUnits * 0.5f) * (!roomConductor.coordsMapper.flipY ? 1f : -1f));
		}

		/// <summary>
		/// Prepares the arrays before base.Awake, so base start-up code can rely on
		/// blocksRuntimeData being present.
		/// </summary>
		protected void Awake() {
			if(UnityEngine.Application.isPlaying) {
				if(this.blocksSetup == null) {
					this.blocksSetup = new BlockSetupInfo[this.maxDimensions.x * this.maxDimensions.y];
				}
				this.blocksRuntimeData = new BlockRuntimeData[this.blocksSetup.Length];
			}
			base.Awake();
		}

		/// <summary>
		/// Fills block state from the debug flags and clears any blocks left in the scene. The room
		/// is only built later, when SetNewSize calls RebuildRoom.
		/// </summary>
		protected void Start() {
			if(Application.isPlaying) {
				UpdateRuntimeBlocksData();
				CleanupBlocksRoot();
			}
			base.Start();
		}

		/// <summary>
		/// State must be updated before RebuildRoom, which reads neighbour unlock flags. The
		/// rebuild replaces every tiled renderer, so the cached sprites are reapplied afterwards.
		/// The toggle update runs last so the roofs match the activation state.
		/// </summary>
		public override void SetNewSize(int expandLevel, RoomCoordinates newSize, bool[] unlockedBlocks, bool animate) {
			UpdateRuntimeBlocksData(unlockedBlocks);
			RebuildRoom();

			if(lastWallSprite != null)
				SetWallsSprite(lastWallSprite);
			if(lastFloorSprite != null)
				SetFloorSprite(lastFloorSprite);

			base.SetNewSize(expandLevel, newSize, unlockedBlocks, animate);
			UpdateActiveRoomToggles(isActivated);
		}

		public override void SetActiveState(bool state) {
			base.SetActiveState(state);
			UpdateActiveRoomToggles(isActivated);
			if(expandOverheadIcon != null && expandOverheadIcon.icon != null) {
				// Expand icons track their world position only while the room is active or not yet
				// expanded.
				expandOverheadIcon.icon.worldPositionProvider.enabled = isActivated || expandLevel == 0;
			}
			if(expandPendingOverheadIcon != null && expandPendingOverheadIcon.icon != null) {
				expandPendingOverheadIcon.icon.worldPositionProvider.enabled = isActivated || expandLevel == 0;
			}
		}

		/// <summary>
		/// Ignores null sprites and calls before any rebuild has gathered renderers. In edit mode
		/// the renderer arrays are never filled, so this does nothing there.
		/// </summary>
		public override void SetWallsSprite(Sprite sprite) {
			if(wallSpriteRenderers != null && sprite != null) {
				foreach(var r in wallSpriteRenderers) {
					r.sprite = sprite;
					r.UpdateAll();
				}
				lastWallSprite = sprite;
			}
		}

		public override void SetFloorSprite(Sprite sprite) {
			if(floorSpriteRenderers != null && sprite != null) {
				foreach(var r in floorSpriteRenderers) {
					r.sprite = sprite;
					r.UpdateAll();
				}
				lastFloorSprite = sprite;
			}
		}

		/// <summary>
		/// Acts only on an activated room. When expanding is available and the prepare request
		/// succeeds, it reveals every expand marker. It then pans the camera to the nearest block
		/// with an unlocked orthogonal neighbour.
		/// </summary>
		public override void StartExpand() {
			if(isActivated == true) {
				if(expandAvailabilityState == ExpandAvailabilityState.ExpandAvailable) {
					if(SendPrepareToExpandRequest()) {
						for(int i = 0; i < blocksRuntimeData.Length; ++i) {
							if(blocksRuntimeData[i].expandMarkers != null) {
								foreach(var e in blocksRuntimeData[i].expandMarkers) {
									e.SetActive(true);
								}
							}
						}
						CameraController camController = Camera.main.GetComponent<CameraController>();
						if(camController != null) {
							Vector3 focusPoint = camController.GetLookAtPoint();
							int blockIdx = FindRoomBlockClosestToPosition(focusPoint, BlockGridRoomView.FindRoomBlockMode.LockedSideOnly);
							if(blockIdx >= 0) {
								Vector3 blockCenter = GetBlockCenterWorldPosition(blockIdx);
								camController.AutoMoveTo(blockCenter.x, blockCenter.z);
							}
						}
					}
				}
				else
					OnCannotExpand();
			}
		}

		/// <summary>
		/// Ignores both axis flags and always allows the expand. With a valid block index it
		/// centres the camera on that block, offset by the HUD focus anchor. Example: block size 5
		/// and coords (2,1) give cell (10,5) plus (2,2), which is (12,7).
		/// </summary>
		public override bool CheckForExpandStart(bool canExpandX, bool canExpandY, int blockIndex) {
			CameraController camController = Camera.main.GetComponent<CameraController>();
			if(camController != null) {
				if(blockIndex >= 0) {
					Data.Room.RoomCoordinates centralCoords = new Data.Room.RoomCoordinates(roomConductor.roomSetupDataInfo.blockSize / 2, roomConductor.roomSetupDataInfo.blockSize / 2);
					Data.Room.RoomCoordinates blockCenter = new Data.Room.RoomCoordinates(blocksRuntimeData[blockIndex].blockCoords.x * roomConductor.roomSetupDataInfo.blockSize, blocksRuntimeData[blockIndex].blockCoords.y * roomConductor.roomSetupDataInfo.blockSize) + centralCoords;
					Vector3 blockCenterWorld = roomConductor.roomObject.transform.TransformPoint(roomConductor.coordsMapper.ConvertPositionFromRoomCoordinates(blockCenter));
					Vector3 offset = camController.GetWorldOffsetForNormalizedScreenPoint(gui.hud.focusPointLeft025.anchorMin);
					camController.AutoMoveTo(blockCenterWorld.x + offset.x, blockCenterWorld.z + offset.z);
				}
			}
			return true;
		}

		/// <summary>
		/// Materials are restored before each marker is hidden, under the same condition
		/// OnExpandBlockClicked used to replace them.
		/// </summary>
		public override void ExpandEnded() {
			for(int i = 0; i < blocksRuntimeData.Length; ++i) {
				if(blocksRuntimeData[i].expandMarkers != null) {
					foreach(var e in blocksRuntimeData[i].expandMarkers) {
						if(expandMarkerMaterialsReplacementPolicy != null && selectedExpandMarkerMaterialsReplacementPolicyName != null && selectedExpandMarkerMaterialsReplacementPolicyName != String.Empty) {
							var materialsReplacement = e.GetComponent<View.Actions.MaterialsReplacement>();
							if(materialsReplacement != null) {
								materialsReplacement.ResetBackMaterials();
							}
						}
						e.SetActive(false);
					}
				}
			}
			base.ExpandEnded();
		}

		public override bool GetZoneCenter(string zoneName, out Vector3 position) {
			return base.GetZoneCenter(zoneName, out position);
		}

		public override bool GetZoneCenterLocal(string zoneName, out Vector3 position) {
			return base.GetZoneCenterLocal(zoneName, out position);
		}

		/// <summary>
		/// The whole-room zone is served from unlocked blocks only; every other zone name goes to
		/// the base class.
		/// </summary>
		public override bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position) {
			if(zoneName == CharacterDestination.wholeRoom) {
				Data.Room.RoomCoordinates localPosition;
				if(GenerateRandomPointInsideUnlockedSpace(out localPosition)) {
					position = roomConductor.roomObject.transform.TransformPoint(roomConductor.coordsMapper.ConvertPositionFromRoomCoordinates(localPosition));
					return true;
				}
				else {
					position = Vector3.zero;
					return false;
				}
			}
			else
				return base.GenerateRandomPointInsideZone(zoneName, out position);
		}
		public override bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition) {
			if(zoneName == CharacterDestination.wholeRoom) {
				Data.Room.RoomCoordinates coords;
				if(GenerateRandomPointInsideUnlockedSpace(out coords)) {
					localPosition = roomConductor.coordsMapper.ConvertPositionFromRoomCoordinates(coords);
					return true;
				}
				else {
					localPosition = Vector3.zero;
					return false;
				}
			}
			else
				return base.GenerateRandomLocalPointInsideZone(zoneName, out localPosition);
		}

		public override bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position, out Quaternion rotation) {
			if(zoneName == CharacterDestination.wholeRoom) {
				Data.Room.RoomCoordinates localPosition;
				if(GenerateRandomPointInsideUnlockedSpace(out localPosition)) {
					position = roomConductor.roomObject.transform.TransformPoint(roomConductor.coordsMapper.ConvertPositionFromRoomCoordinates(localPosition));
					// Random yaw about the up axis, from 0 to just under 360 degrees.
					rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, (360f - Mathf.Epsilon)), Vector3.up);
					return true;
				}
				else {
					position = Vector3.zero;
					rotation = Quaternion.identity;
					return false;
				}
			}
			else
				return base.GenerateRandomPointInsideZone(zoneName, out position, out rotation);
		}
		public override bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition, out Quaternion rotation) {
			if(zoneName == CharacterDestination.wholeRoom) {
				Data.Room.RoomCoordinates coords;
				if(GenerateRandomPointInsideUnlockedSpace(out coords)) {
					localPosition = roomConductor.coordsMapper.ConvertPositionFromRoomCoordinates(coords);
					rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, (360f - Mathf.Epsilon)), Vector3.up);
					return true;
				}
				else {
					localPosition = Vector3.zero;
					rotation = Quaternion.identity;
					return false;
				}
			}
			else
				return base.GenerateRandomLocalPointInsideZone(zoneName, out localPosition, out rotation);
		}

		/// <summary>
		/// Chooses an unlocked block uniformly, then a cell inside it. The integer Random.Range
		/// excludes its upper bound, so offsets run from 0 to blockSize - 2; with block size 4 they
		/// are 0, 1 or 2. Returns false with zero coordinates when no block is unlocked.
		/// </summary>
		private bool GenerateRandomPointInsideUnlockedSpace(out Data.Room.RoomCoordinates position) {
			var unlockedBlocks = blocksRuntimeData.Where(brd => brd.unlocked);
			var blockInarray = unlockedBlocks.ToArray();
			if(blockInarray != null && blockInarray.Length > 0) {
				BlockRuntimeData block = blockInarray[UnityEngine.Random.Range(0, blockInarray.Length)];
				position = new Data.Room.RoomCoordinates(block.blockCoords.x * roomConductor.roomSetupDataInfo.blockSize + UnityEngine.Random.Range(0, roomConductor.roomSetupDataInfo.blockSize - 1), block.blockCoords.y * roomConductor.roomSetupDataInfo.blockSize + UnityEngine.Random.Range(0, roomConductor.roomSetupDataInfo.blockSize - 1));
				return true;
			}
			else {
				position = Data.Room.RoomCoordinates.zero;
				return false;
			}
		}

		/// <summary>
		/// Searches from the unlocked block nearest the camera focus, starting so the item is
		/// centred on that block. Example: block size 6, block (1,0) and size (2,3) give (6,0) +
		/// (3,3) - (1,1) = (8,2).
		/// </summary>
		public override Data.Room.EquipmentPlacement FindFreeSpaceForEquipment(Data.Room.RoomCoordinates size) {
			CameraController camController = Camera.main.GetComponent<CameraController>();
			if(camController != null) {
				Vector3 focusPoint = camController.GetLookAtPoint();
				int blockIdx = FindRoomBlockClosestToPosition(focusPoint, BlockGridRoomView.FindRoomBlockMode.Unlocked);
				if(blockIdx >= 0) {
					Debug.LogFormat("Block idx: {0}", blockIdx);
					Data.Room.RoomCoordinates blockCoords = blocksRuntimeData[blockIdx].blockCoords;
					Data.Room.RoomCoordinates centralCoords = new Data.Room.RoomCoordinates(roomConductor.roomSetupDataInfo.blockSize / 2, roomConductor.roomSetupDataInfo.blockSize / 2);
					Data.Room.RoomCoordinates blockCenter = new Data.Room.RoomCoordinates(blockCoords.x * roomConductor.roomSetupDataInfo.blockSize, blockCoords.y * roomConductor.roomSetupDataInfo.blockSize) + centralCoords - new RoomCoordinates(size.x / 2, size.y / 2);
					return roomConductor.FindFreeSpace(blockCenter, size);
				}
			}
			return base.FindFreeSpaceForEquipment(size);
		}

		/// <summary>
		/// Roofs are shown only while the room is inactive.
		/// </summary>
		protected override void UpdateActiveRoomToggles(bool state) {
			base.UpdateActiveRoomToggles(state);
			if(roofObjects != null) {
				foreach(var roofObject in roofObjects) {
					roofObject.SetActive(!state);
				}
			}

		}

		/// <summary>
		/// A null argument takes each block's debugUnlocked flag. An index beyond the given array
		/// keeps that block's previous flag. Coordinates are rewritten on every call, so a resized
		/// array gets correct coordinates for all indices.
		/// </summary>
		private void UpdateRuntimeBlocksData(bool[] unlockedBlocks = null) {
			if(this.blocksRuntimeData == null)
				this.blocksRuntimeData = new BlockRuntimeData[this.blocksSetup.Length];
			else if(this.blocksRuntimeData.Length != this.blocksSetup.Length) {
				Array.Resize(ref this.blocksRuntimeData, this.blocksSetup.Length);
			}
			for(int y = 0; y < this.maxDimensions.y; ++y) {
				for(int x = 0; x < this.maxDimensions.x; ++x) {
					Data.Room.RoomCoordinates blockCoords = new Data.Room.RoomCoordinates(x, y);
					int blockIdx = GetBlockIdxForRoomCoordinates(this.maxDimensions, blockCoords);
					if(unlockedBlocks != null) {
						if(blockIdx < unlockedBlocks.Length)
							this.blocksRuntimeData[blockIdx].unlocked = unlockedBlocks[blockIdx];
					}
					else {
						this.blocksRuntimeData[blockIdx].unlocked = blocksSetup[blockIdx].debugUnlocked;
					}
					this.blocksRuntimeData[blockIdx].blockCoords = blockCoords;
				}
			}
		}

		/// <summary>
		/// Same multiply and modulus steps as PrefabWithVariations, applied to the four rotations.
		/// Example with the defaults: block 5 gives 5 % 3 = 2, which is South.
		/// </summary>
		private Quaternion CalculateRotationVariativity(int inputIndex) {
			if(rotationVariativityMultiplier > 0)
				inputIndex = inputIndex * rotationVariativityMultiplier;
			if(rotationVariativityModulus > 0)
				inputIndex %= rotationVariativityModulus;
			return rotationAngles[ inputIndex % rotationAngles.Length ];
		}

		/// <summary>
		/// Returns false only when this component or its object is already destroyed. Otherwise it
		/// ensures "_Blocks" exists, aligned with the room object when there is a conductor.
		/// </summary>
		private bool CleanupBlocksRoot() {
			if(!this || !this.transform || !this.transform.gameObject) 
				return false;

			blocksRoot = base.transform.FindChild(roomBlocksObjectName);

			if(blocksRoot == null) {
				blocksRoot = (new UnityEngine.GameObject(roomBlocksObjectName)).transform;
				blocksRoot.SetParent(this.transform, false);
				if(roomConductor != null) {
					blocksRoot.position = roomConductor.roomObject.transform.position;
					blocksRoot.rotation = roomConductor.roomObject.transform.rotation;
				}
				else {
					blocksRoot.localPosition = Vector3.zero;
					blocksRoot.localRotation = Quaternion.identity;
				}
			}
			// Children are copied to a list first, because detaching them while iterating by index
			// would shift the remaining indices.
			List<UnityEngine.Transform> childsList = new List<UnityEngine.Transform>(blocksRoot.childCount);
			for(int i = 0; i < blocksRoot.childCount; ++i) {
				childsList.Add(blocksRoot.GetChild(i));
			}
			foreach(var c in childsList) {
				// Untagged and inactive, so later tag searches and sprite lookups in the same
				// rebuild cannot pick up the old parts.
				c.tag = "Untagged";
				c.gameObject.SetActive(false);
				c.parent = null;
				if(dummyScenePlayMode == null)
					dummyScenePlayMode = SceneManager.CreateScene("DummyScene");
				UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(c.gameObject, dummyScenePlayMode.Value);
			}
			// The scene reference is cleared before unloading, so a later call creates a new scene
			// instead of reusing an unloaded one.
			if(dummyScenePlayMode != null) {
				var currentDummyScenePlayMode = dummyScenePlayMode;
				dummyScenePlayMode = null;
				foreach(var c in currentDummyScenePlayMode.Value.GetRootGameObjects()) {
					if(c != null)
						UnityEngine.Object.DestroyImmediate(c);
				}
				SceneManager.UnloadScene(currentDummyScenePlayMode.Value);
			}
			return true;
		}

		/// <summary>
		/// Clears old blocks and recreates every block's parts from the current runtime state.
		/// blocksRuntimeData must already match blocksSetup in length, which
		/// UpdateRuntimeBlocksData ensures.
		/// </summary>
		private void RebuildRoom() {
			if(!CleanupBlocksRoot())
				return;

			if(roomConductor == null) {
				UnityEngine.Debug.LogWarningFormat("{0}: missing Room Conductor component, cannot rebuild room!", this.gameObject != null ? this.gameObject.name : "?");
				return;
			}

			// Locked blocks re-register their areas below, so the conductor's map starts from a
			// reset state on each rebuild.
			roomConductor.ResetUnlockedCellsMap();

			Data.Room.RoomCoordinates maxSize = this.maxDimensions;
			roofObjects = null;
			floorSpriteRenderers = null;
			wallSpriteRenderers = null;
			List<UnityEngine.GameObject> expandMarkersList = new List<UnityEngine.GameObject>(16);

			int allSidesEnumCount = Enum.GetValues(typeof(BlockSides)).Length;

			if(this.blocksRoot != null && blocksSetup != null && blocksSetup.Length > 0) {
		        for(int i = 0; i < blocksSetup.Length; ++i) {
					BlockSetupInfo info = blocksSetup[i];
					// Zero-padded name, so block 7 becomes "007".
					string blockName = i.ToString("D3");
					Data.Room.RoomCoordinates blockCoords = blocksRuntimeData[i].blockCoords;



					Transform blockRoot= new GameObject(blockName).transform;
					blockRoot.SetParent(blocksRoot);
					blockRoot.localPosition = GetBlockLocalPos(blockCoords);
					blocksRuntimeData[i].expandMarkers = null;															

					if(blocksRuntimeData[i].unlocked) {
						var floorPrefab = roomPartFloorPrefabs.GetVariation(i);
						var roofPrefab = roomPartRoofPrefabs.GetVariation(i);

						if(floorPrefab != null && !info.premadeFloor) {
							var floorObj = UnityEngine.Object.Instantiate(floorPrefab);
							floorObj.transform.SetParent(blockRoot, false);
							var tiledSprite = floorObj.GetComponentInChildren<TiledSpriteRenderer>();
							if(tiledSprite != null) {
								// Odd block coordinates shift the tile anchor by half a tile.
								// Block (1,2) therefore uses (0.5, 0).
								float xAnchor = blockCoords.x % 2 != 0 ? 0.5f : 0f;
								float yAnchor = blockCoords.y % 2 != 0 ? 0.5f : 0f;
								tiledSprite.SetTiling( tiledSprite.size, tiledSprite.sprite, tiledSprite.tileAnchor, new Vector2(xAnchor, yAnchor));
							}
						}
						if(roofPrefab != null && !info.premadeRoof) {
							var roofObj = UnityEngine.Object.Instantiate(roofPrefab);
							roofObj.transform.SetParent(blockRoot, false);
							roofObj.transform.localRotation = CalculateRotationVariativity(i);
						}

						for(int s = 0; s < 4; ++s) {
							BlockSides side = siblingBlocksSides[s];
							BlockSides corner = siblingBlocksCorners[s];
							int prevIdx = s % 4;
							int nextIdx = (s + 3) % 4;
							BlockSides prevSide = siblingBlocksSides[prevIdx];
							BlockSides nextSide = siblingBlocksSides[nextIdx];
							// prevIdx equals s, so siblingBlock is the neighbour on side s.
							// siblingPrevBlock is the neighbour on the side before it in North,
							// East, South, West order, and siblingPrevCornerBlock is the diagonal
							// between them; for North these are West and NorthWest. Neighbours
							// outside the grid count as locked.
							RoomCoordinates siblingCoords = GetCoordinatesForSide(blockCoords, siblingBlocksSides[prevIdx]);
							RoomCoordinates siblingPrevCoords = GetCoordinatesForSide(blockCoords, siblingBlocksSides[nextIdx]);
							RoomCoordinates siblingPrevCornerCoords = GetCoordinatesForSide(blockCoords, siblingBlocksCorners[prevIdx]);
							BlockRuntimeData siblingBlock = siblingCoords.IsInConstraints(maxDimensions) ? blocksRuntimeData[GetBlockIdxForRoomCoordinates(maxDimensions, siblingCoords)] : new BlockRuntimeData(new RoomCoordinates(-1, -1), false);
							BlockRuntimeData siblingPrevBlock = siblingPrevCoords.IsInConstraints(maxDimensions) ? blocksRuntimeData[GetBlockIdxForRoomCoordinates(maxDimensions, siblingPrevCoords)] : new BlockRuntimeData(new RoomCoordinates(-1, -1), false);
							BlockRuntimeData siblingPrevCornerBlock = siblingPrevCornerCoords.IsInConstraints(maxDimensions) ? blocksRuntimeData[GetBlockIdxForRoomCoordinates(maxDimensions, siblingPrevCornerCoords)] : new BlockRuntimeData(new RoomCoordinates(-1, -1), false);
					

							// A centre wall goes on each side whose neighbour is locked. The
							// variation index is block * 4 + side, so block 2, side 3 uses 11.
							var wallCenterModel = roomPartWallCenterPrefabs.GetVariation(i * 4 + s);
							if(wallCenterModel != null) {
								if(info.premadeSides == null || !info.premadeSides.Contains(side)) {
									if(!siblingBlock.unlocked) {
										var wallCenterModelObj = UnityEngine.Object.Instantiate(wallCenterModel);
										wallCenterModelObj.name = string.Format("{0} ({1})", wallCenterModel.name, side.ToString());
										wallCenterModelObj.transform.SetParent(blockRoot, false);
										wallCenterModelObj.transform.localRotation = rotationAngles[s];
									}
								}
							}

							var wallSideModel = roomPartWallSidePrefabs.GetVariation(i * 4 + s);
							if(wallSideModel != null) {
								if(info.premadeSides == null || !info.premadeSides.Contains(corner)) {
									// A side wall continues the wall on side s where the neighbour
									// before it is open but the diagonal is closed.
									if(!siblingBlock.unlocked && siblingPrevBlock.unlocked && !siblingPrevCornerBlock.unlocked) {
										var wallSideModelObj = UnityEngine.Object.Instantiate(wallSideModel);
										wallSideModelObj.name = string.Format("{0} ({1})", wallSideModel.name, side.ToString());
										wallSideModelObj.transform.SetParent(blockRoot, false);
										wallSideModelObj.transform.localRotation = rotationAngles[s];
									}
								}
							}

							var wallCornerModelOutward = roomPartCornerOutwardPrefabs.GetVariation(i * 4 + s);
							if(wallCornerModelOutward != null) {
								if(info.premadeSides == null || !info.premadeSides.Contains(corner)) {
									// An outward corner closes two adjacent walls when both
									// neighbours are locked.
									if(!siblingBlock.unlocked && !siblingPrevBlock.unlocked) {
										var wallCornerModelOutwardObj = UnityEngine.Object.Instantiate(wallCornerModelOutward);
										wallCornerModelOutwardObj.name = string.Format("{0} ({1})", wallCornerModelOutward.name, corner.ToString());
										wallCornerModelOutwardObj.transform.SetParent(blockRoot, false);
										wallCornerModelOutwardObj.transform.localRotation = rotationAngles[s];
									}
								}
							}

							var wallCornerModelInward = roomPartCornerInwardPrefabs.GetVariation(i * 4 + s);
							if(wallCornerModelInward != null) {
								if(info.premadeSides == null || !info.premadeSides.Contains(corner)) {
									// An inward corner fills the notch when both adjacent
									// neighbours are open and only the diagonal between them is
									// locked.
									if(siblingBlock.unlocked && siblingPrevBlock.unlocked && !siblingPrevCornerBlock.unlocked) {
										var wallCornerModelInwardObj = UnityEngine.Object.Instantiate(wallCornerModelInward);
										wallCornerModelInwardObj.name = string.Format("{0} ({1})", wallCornerModelInward.name, corner.ToString());
										wallCornerModelInwardObj.transform.SetParent(blockRoot, false);
										wallCornerModelInwardObj.transform.localRotation = rotationAngles[s];
									}
								}
							}
						}
					}
					else {
						// Passes the conductor a rectangle starting one cell before the block's
						// first cell and blockSize + 1 cells wide on each axis. Block size 4 at
						// (1,0) gives origin (3,-1) and size (5,5).
						roomConductor.SetUnlockedCellsMap(new RoomCoordinates(blockCoords.x * roomConductor.roomSetupDataInfo.blockSize - 1, blockCoords.y * roomConductor.roomSetupDataInfo.blockSize - 1), new RoomCoordinates(roomConductor.roomSetupDataInfo.blockSize + 1, roomConductor.roomSetupDataInfo.blockSize + 1));
						bool hasUnlockedSiblings = false;
						// All eight directions count here, so a block touching open space only
						// diagonally still uses the near prefab.
						for(int s = 0; s < allSidesEnumCount; ++s) {
							RoomCoordinates siblingCoords = GetCoordinatesForSide(blockCoords, (BlockSides)s);
							if(siblingCoords.IsInConstraints(maxDimensions)) {
								if(blocksRuntimeData[GetBlockIdxForRoomCoordinates(maxDimensions, siblingCoords)].unlocked) {
									hasUnlockedSiblings = true;
									break;
								}
							}
						}
						var prefab = hasUnlockedSiblings ? roomPartLockedNearBlockPrefab.GetVariation(i) : roomPartLockedFarBlockPrefab.GetVariation(i);
						if(prefab != null) {
							var prefabObj = UnityEngine.Object.Instantiate(prefab);
							prefabObj.transform.SetParent(blockRoot, false);
							prefabObj.transform.localRotation = CalculateRotationVariativity(i);
						}
						expandMarkersList.Clear();
						bool expandNotIsolated = false;
						// One side marker per unlocked orthogonal neighbour, rotated to face it.
						// While playing, markers start hidden and are kept for the expand flow. In
						// edit mode they stay visible and are not recorded.
						for(int s = 0; s < siblingBlocksSides.Length; ++s) {
							RoomCoordinates siblingCoords = GetCoordinatesForSide(blockCoords, siblingBlocksSides[s]);
							if(siblingCoords.IsInConstraints(maxDimensions)) {
								if(blocksRuntimeData[GetBlockIdxForRoomCoordinates(maxDimensions, siblingCoords)].unlocked) {
									expandNotIsolated = true;
									if(roomPartExpandSideMarkerPrefab != null) {
										var markerObj = UnityEngine.Object.Instantiate(roomPartExpandSideMarkerPrefab);
										markerObj.transform.SetParent(blockRoot, false);
										markerObj.transform.localRotation = rotationAngles[s];
										if(UnityEngine.Application.isPlaying) {
											markerObj.SetActive(false);
											expandMarkersList.Add(markerObj);
										}
									}
								}
							}
						}
						if(expandNotIsolated && roomPartExpandMarkerPrefab != null) {
							var markerObj = UnityEngine.Object.Instantiate(roomPartExpandMarkerPrefab);
							markerObj.transform.SetParent(blockRoot, false);
							var pointerEventsRouter = markerObj.GetComponent<IPointerEventsRouter>();
							if(pointerEventsRouter != null) {
								// Copies the loop index so each click handler keeps its own block
								// number rather than the shared loop variable.
								int blockIdx = i;
								pointerEventsRouter.onPointerClick += (ped) => {
									this.OnExpandBlockClicked(blockIdx);
								};
							}
							if(UnityEngine.Application.isPlaying) {
								markerObj.SetActive(false);
								expandMarkersList.Add(markerObj);
							}
						}
						// The list is reused across blocks, so ToArray snapshots this block's
						// markers before the next Clear.
						if(expandMarkersList.Count > 0) {
							blocksRuntimeData[i].expandMarkers = expandMarkersList.ToArray();
						}
					}
		        }
				// Searches the whole transform, not just the blocks root, so premade roofs are
				// included.
				roofObjects = transform.FindDeepChildsWithTag(RoomView.roomRoofTag);
				if(UnityEngine.Application.isPlaying) {
					if(roofObjects != null) {
						foreach(var roofObject in roofObjects) {
							var epr = roofObject.GetComponent<IPointerEventsRouter>();
							if(epr != null) {
								// Premade roofs outside the blocks root outlive a rebuild, so the
								// handler is taken off before it is added again.
								epr.onPointerClick -= OnRoofClicked;
								epr.onPointerClick += OnRoofClicked;
							}
						}
					}

					// Gathered only while playing, so the sprite setters work on what this rebuild
					// created.
					wallSpriteRenderers = transform.GetComponentsInChildsForObjectsWithTag<TiledSpriteRenderer>(RoomView.roomWallTag, blocksSetup.Length * 50).ToArray();
					floorSpriteRenderers = transform.GetComponentsInChildsForObjectsWithTag<TiledSpriteRenderer>(RoomView.roomFloorTag, blocksSetup.Length).ToArray();
				}
			}
		}

		private void OnRoofClicked(PointerEventData ped) {
			this.StartTransitionToRoom();
		}

		/// <summary>
		/// Shows the clicked block's markers with the selected materials and hides all the others.
		/// It then asks for the expand of that block.
		/// </summary>
		private void OnExpandBlockClicked(int blockIdx) {
			for(int i = 0; i < blocksRuntimeData.Length; ++i) {
				if(blocksRuntimeData[i].expandMarkers != null) {
					foreach(var e in blocksRuntimeData[i].expandMarkers) {
						if(i == blockIdx) {
							e.SetActive(true);
							if(expandMarkerMaterialsReplacementPolicy != null && selectedExpandMarkerMaterialsReplacementPolicyName != null && selectedExpandMarkerMaterialsReplacementPolicyName != String.Empty) {
								var materialsReplacement = e.GetComponent<View.Actions.MaterialsReplacement>();
								if(materialsReplacement != null) {
									materialsReplacement.ReplaceMaterials(selectedExpandMarkerMaterialsReplacementPolicyName, expandMarkerMaterialsReplacementPolicy);
								}
							}
						}
						else {
							e.SetActive(false);
						}
					}
				}
			}
			RequestStartExpand(blockIdx);
		}

		/// <summary>
		/// Returns the index of the matching block whose world centre is nearest, or -1 when none
		/// match. Ties keep the lower index because the comparison is strict. LockedEdge and
		/// LockedSideOnly match any block with an unlocked in-grid neighbour and test nothing else.
		/// </summary>
		private int FindRoomBlockClosestToPosition(Vector3 worldPosition, FindRoomBlockMode findMode) {
			float minDistance = float.MaxValue;
			Data.Room.RoomCoordinates blockCenter = new Data.Room.RoomCoordinates(roomConductor.roomSetupDataInfo.blockSize / 2, roomConductor.roomSetupDataInfo.blockSize / 2);
			int blockIdx = -1;
			int allSidesEnumCount = Enum.GetValues(typeof(BlockSides)).Length;
			for(int i = 0; i < blocksRuntimeData.Length; ++i) {
				BlockRuntimeData block = blocksRuntimeData[i];
				bool matchesFindMode = false;
				switch(findMode) {
					case FindRoomBlockMode.Any:
						matchesFindMode = true;
						break;
					case FindRoomBlockMode.LockedAny:
						if(!block.unlocked)
							matchesFindMode = true;
						break;
					case FindRoomBlockMode.LockedEdge:
						for(int s = 0; s < allSidesEnumCount; ++s) {
							RoomCoordinates siblingCoords = GetCoordinatesForSide(block.blockCoords, (BlockSides)s);
							if(siblingCoords.IsInConstraints(maxDimensions)) {
								if(blocksRuntimeData[GetBlockIdxForRoomCoordinates(maxDimensions, siblingCoords)].unlocked) {
									matchesFindMode = true;
									break;
								}
							}
						}
						break;
					case FindRoomBlockMode.LockedSideOnly:
						for(int s = 0; s < siblingBlocksSides.Length; ++s) {
							RoomCoordinates siblingCoords = GetCoordinatesForSide(block.blockCoords, siblingBlocksSides[s]);
							if(siblingCoords.IsInConstraints(maxDimensions)) {
								if(blocksRuntimeData[GetBlockIdxForRoomCoordinates(maxDimensions, siblingCoords)].unlocked) {
									matchesFindMode = true;
									break;
								}
							}
						}
						break;
					case FindRoomBlockMode.Unlocked:
						if(block.unlocked)
							matchesFindMode = true;
						break;
				}
				if(matchesFindMode) {
					Vector3 blockPosition = GetBlockCenterWorldPosition(i);
					float dist = Vector3.Distance(blockPosition, worldPosition);
					if(dist < minDistance) {
						minDistance = dist;
						blockIdx = i;
					}
				}
			}
			return blockIdx;
		}

		/// <summary>
		/// An index out of range yields the room object's position, or this object's position
		/// without a conductor.
		/// </summary>
		private Vector3 GetBlockCenterWorldPosition(int blockIndex) {
			if(blockIndex >= 0 && blockIndex < blocksRuntimeData.Length) {
				Data.Room.RoomCoordinates centralCoords = new Data.Room.RoomCoordinates(roomConductor.roomSetupDataInfo.blockSize / 2, roomConductor.roomSetupDataInfo.blockSize / 2);
				Data.Room.RoomCoordinates blockCenter = new Data.Room.RoomCoordinates(blocksRuntimeData[blockIndex].blockCoords.x * roomConductor.roomSetupDataInfo.blockSize, blocksRuntimeData[blockIndex].blockCoords.y * roomConductor.roomSetupDataInfo.blockSize) + centralCoords;
				return roomConductor.roomObject.transform.TransformPoint(roomConductor.coordsMapper.ConvertPositionFromRoomCoordinates(blockCenter));
			}
			else {
				return roomConductor != null ? roomConductor.roomObject.transform.position : this.gameObject.transform.position;
			}
		}
	}
}
