/*
 * Per-room state kept in JSON: the current size in cells, which blocks are unlocked, wall and
 * floor ids, the expand level and an optional expand timer. The public constructor builds a fresh
 * room from setup data. The protected constructor gives the deserializer an empty object to fill.
 */
using UnityEngine;
using Core.Timer;
using Newtonsoft.Json;

namespace Data.Room
{
	[JsonObject]
	public class RoomData
	{
		public class RoomBlock {
			public bool unlocked;

			public RoomBlock() {
			}
		}
		
		public RoomCoordinates currentSize;
		public RoomBlock[] blocks;
		public int wallId;
		public int floorId;
		public int expandLevel;
		public TimerFloat expandUnlockTimer;

		public RoomData(IRoomSetupDataInfo roomSetupData, int initialExpandLevel)
		{
			RoomCoordinates initialSizeInCells = roomSetupData.initialSizeInCells;
			currentSize = new RoomCoordinates(initialSizeInCells.x, initialSizeInCells.y);
			
			wallId = 0;
			floorId = 0;
			expandLevel = initialExpandLevel;
			expandUnlockTimer = null;
			
			int unlockedBlockSize = roomSetupData.blockSize;
			// A block size of zero or less leaves blocks null instead of making an empty array.
			if (unlockedBlockSize > 0) {
				blocks = new RoomBlock[unlockedBlockSize];
				for (var i = 0; i < blocks.Length; ++i)
					blocks[i] = new RoomBlock();
				// Unlocks the first initialExpandLevel - 1 blocks; for example, level 3 unlocks
				// blocks 0 and 1. A level greater than blockSize + 1 would index past the array
				// and throw.
				for (var i = 0; i < initialExpandLevel - 1; ++i) {
					blocks[i].unlocked = true;
				}
			} else {
				blocks = null;
			}
		}

		/// <summary>
		/// Leaves currentSize at its default and blocks null until the deserializer fills them.
		/// </summary>
		[JsonConstructor]
		protected RoomData()
		{
			wallId = 0;
			floorId = 0;
			expandLevel = 0;
			expandUnlockTimer = null;
			blocks = null;
		}
	}
}
