/*
 * Holds global static switches and values for debugging, read and set elsewhere while the game
 * runs.
 */
using Logic.Rooms;

namespace Logic
{
	public static class DebugHacks
	{
		public static bool visitorCanUseAnyEquipment = false;

		public static int exerciseOverrideTime = 0;

		public static bool gameLoaded = false;

		public static bool gamePassedLoading = false;

		public static bool tutorialRunning = false;

		public static bool questsBooster = false;

		public static bool fastEquipmentBreakage = false;

		/// <summary>
		/// Three min and max per-use health cost ranges, the form Equipment.EndExercise picks by
		/// exercise tier, covering tiers 0 to 2.
		/// </summary>
		public static Estate.EquipmentUseHPCosts[] fastEquipmentBreakageCosts = new[] { new Estate.EquipmentUseHPCosts(30, 40), new Estate.EquipmentUseHPCosts(40, 50), new Estate.EquipmentUseHPCosts(50, 60), };

		public static bool saveThisFrame = false;

		public static bool disableTutorialInit = false;
	}
}
