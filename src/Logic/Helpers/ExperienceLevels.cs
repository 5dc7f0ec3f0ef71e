/*
 * Turns experience points into level progress using the "exp" column of the player level table,
 * where entry i is the total experience needed to leave level i. The column is read once on first
 * access and then cached. For example, with the table [0, 100, 250], a player at level 2 with 150
 * exp has progress "50/150" and a ratio of about 0.33.
 */
using Data;
using UnityEngine;


namespace Logic.Helpers
{
	public class ExperienceLevels
	{
		public static int[] levelUpsData
		{
			get
			{
				if (levelUpsData_ == null)
					levelUpsData_ = DataTables.instance.playerLevels.ColumnToArrayOfInt("exp");
				return levelUpsData_;
			}
		}

		private static int[] levelUpsData_ = null;

		public static string GetExpRatioStr(int expValue_, int curLevel)
		{
			// curLevel must be at least 1, because level - 1 indexes the table; the empty string
			// is returned at or past the last level.
			if (ExperienceLevels.levelUpsData.Length > curLevel)
			{
				int userExp = expValue_;
				int level = curLevel;
				int levelUpExp = ExperienceLevels.levelUpsData[level - 1];
				int nextlevelUpExp = ExperienceLevels.levelUpsData[level];
				int progressInCurLevel = userExp - levelUpExp;
				int tableProgressInCurLevel = nextlevelUpExp - levelUpExp;
				return progressInCurLevel.ToString() + "/" + tableProgressInCurLevel.ToString();
			}
			return string.Empty;
		}

		public static float GetExpRatio(float expValue_, int curLevel)
		{
			float userExp = expValue_;
			int level = curLevel;
			if (level >= ExperienceLevels.levelUpsData.Length)
				return 1.0f;
			// The upper bound comes from the experience value rather than from the level, using
			// the first threshold greater than userExp.
			return (userExp - ExperienceLevels.GetPrevExpThreshold(level)) / (ExperienceLevels.GetCurrentExpThreshold((int)userExp) - ExperienceLevels.GetPrevExpThreshold(level));
		}

		public static int GetPrevExpThreshold(int level)
		{
			// Returns entry level - 1, so level 2 gives 100 in the example. Level 0 and levels
			// past the table give 0.
			int prevThreshold = 0;
			for (int i = 0; i < ExperienceLevels.levelUpsData.Length; ++i)
			{
				if (level == i)
					return prevThreshold;
				prevThreshold = ExperienceLevels.levelUpsData[i];
			}
			return 0;
		}

		public static int ExpByLvl(int lvl)
		{
			// Levels past the table are clamped to the last threshold; a negative level throws.
			if (lvl < levelUpsData.Length)
				return levelUpsData[lvl];
			else
				return levelUpsData[levelUpsData.Length - 1];
		}

		public static int GetLevelByTable(int expVal)
		{
			// Returns the index of the first threshold above expVal, so 150 gives 2. It returns -1
			// once expVal reaches the last entry.
			for (int i = 0; i < levelUpsData.Length; ++i)
			{
				int val = levelUpsData[i];
				if (expVal < val)
					return i;
			}
			return -1;
		}

		public static int GetCurrentExpThreshold(int expValue)
		{
			// Like GetLevelByTable, but returns the threshold itself, so 150 gives 250.
			for (int i = 0; i < ExperienceLevels.levelUpsData.Length; ++i)
			{
				int val = ExperienceLevels.levelUpsData[i];
				if (expValue < val)
					return val;
			}
			return -1;
		}
	}

}
