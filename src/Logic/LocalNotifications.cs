/*
 * Schedules device local notifications when the app goes to the background, based on the game's
 * running timers. Start and every pause or resume first cancel all pending notifications, so only
 * the set built at the latest pause stays scheduled. On a pause in Game state with saving enabled,
 * each timer category finds its latest finishing timer and schedules one notification through a
 * Set helper. A fixed ladder of reminders follows. Each helper checks an enabled flag, drops
 * non-positive durations and divides the seconds by a denominator property before passing whole
 * seconds to the notification controller.
 */
using System.Linq;
using UnityEngine;

namespace Logic
{
	[AddComponentMenu("Kingdom/Logic/LocalNotifications")]
	public class LocalNotifications : Logic.Facades.BaseLogicFacade
	{
		public LocalNotifications ()
		{
		}


		/// <summary>
		/// Every enabled flag in this class returns true and every denominator returns 1, so each
		/// notification fires exactly after its duration. A denominator above 1 would shorten the
		/// delay: for example, 3600 s with a denominator of 60 fires after 60 s.
		/// </summary>
		public bool isDailyQuestNotificationEnabled {
			get {
				return true;
			}
		}

		public float dailyQuestNotificationDenominator {
			get {
				return 1;
			}
		}

		public bool isEquipAssemblyNotificationEnabled {
			get {
				return true;
			}
		}

		public float equipAssemblyNotificationDenominator {
			get {
				return 1;
			}
		}

		public bool isVisitorFinishExerciseNotificationEnabled {
			get {
				return true;
			}
		}

		public float visitorFinishExerciseNotificationDenominator {
			get {
				return 1;
			}
		}

		public bool isResourceCooldownFinishNotificationEnabled {
			get {
				return true;
			}
		}

		public float resourceCooldownFinishNotificationDenominator {
			get {
				return 1;
			}
		}

		public bool isLaneQuestCooldownFinishNotificationEnabled {
			get {
				return true;
			}
		}

		public float laneQuestCooldownFinishNotificationDenominator {
			get {
				return 1;
			}
		}

		public bool isLaneQuestPrepareFinishNotificationEnabled {
			get {
				return true;
			}
		}

		public float laneQuestPrepareFinishNotificationDenominator {
			get {
				return 1;
			}
		}

		public bool isSportsmanFinishExerciseNotificationEnabled {
			get {
				return true;
			}
		}

		public float sportsmanFinishExerciseNotificationDenominator {
			get {
				return 1;
			}
		}

		public bool isDailyActiveNotificationEnabled {
			get {
				return true;
			}
		}

		public float dailyActiveNotificationDenominator {
			get {
				return 1;
			}
		}

		/// <summary>
		/// This private pair for room unlocks follows the same rule as the public flags and
		/// denominators: always enabled, with a denominator of 1.
		/// </summary>
		float roomUnlockNotificationDenominator {
			get {
				return 1;
			}
		}

		bool isRoomUnlockActiveNotificationEnabled {
			get {
				return true;
			}
		}


		/// <summary>
		/// Clears anything left from an earlier session, so notifications do not fire while the
		/// game is already running.
		/// </summary>
		void Start ()
		{
			ClearLocalNotifications();
		}


		static void ClearLocalNotifications ()
		{
			Debug.Log("Remove all registered local notifications.");
			SA_Singleton<UM_NotificationController>.instance.CancelAllLocalNotifications();
		}

		/// <summary>
		/// The helpers below share one shape. A disabled flag logs a warning and returns, while a
		/// zero or negative duration returns silently, so callers may pass expired timers.
		/// </summary>
		void SetDailyQuestNotification (System.TimeSpan duration)
		{
			if (!isDailyQuestNotificationEnabled)
			{
				Debug.LogWarning("DailyQuestNotification setting is disabled, skip notification installation...");
				return;
			}

			if (duration.TotalSeconds <= 0)
				return;

			// The cast truncates the delay: 90.7 s becomes 90 s. The log line below computes local
			// fire time from the untruncated value, so it can differ by under a second.
			SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification("My Gym", "All Daily Activities are renewed!", (int) (duration.TotalSeconds / dailyQuestNotificationDenominator));
			Debug.LogFormat("Set local notification for event '{0}' to (local time) {1}", "daily quests ready", System.DateTime.Now + System.TimeSpan.FromSeconds(duration.TotalSeconds / dailyQuestNotificationDenominator));
		}

		void SetEquipAssemblyNotification (System.TimeSpan duration)
		{
			if (!isEquipAssemblyNotificationEnabled)
			{
				Debug.LogWarning("EquipAssemblyNotification setting is disabled, skip notification installation...");
				return;
			}

			if (duration.TotalSeconds <= 0)
				return;

			SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification("My Gym", "New Equipment is ready to use!", (int) (duration.TotalSeconds / equipAssemblyNotificationDenominator));
			Debug.LogFormat("Set local notification for event '{0}' to (local time) {1}", "equip assembly finished", System.DateTime.Now + System.TimeSpan.FromSeconds(duration.TotalSeconds / equipAssemblyNotificationDenominator));
		}

		void SetVisitorFinishExerciseNotification (System.TimeSpan duration)
		{
			if (!isVisitorFinishExerciseNotificationEnabled)
			{
				Debug.LogWarning("VisitorFininshExerciseNotification setting is disabled, skip notification installation...");
				return;
			}

			if (duration.TotalSeconds <= 0)
				return;

			SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification("My Gym", "Your Clients have finished all their exercises!", (int) (duration.TotalSeconds / visitorFinishExerciseNotificationDenominator));
			Debug.LogFormat("Set local notification for event '{0}' to (local time) {1}", "exercise finished", System.DateTime.Now + System.TimeSpan.FromSeconds(duration.TotalSeconds / visitorFinishExerciseNotificationDenominator));
		}

		void SetResourceCooldownFinishNotification (System.TimeSpan duration)
		{
			if (!isResourceCooldownFinishNotificationEnabled)
			{
				Debug.LogWarning("ResourceCooldownFinishNotification setting is disabled, skip notification installation...");
				return;
			}

			if (duration.TotalSeconds <= 0)
				return;

			SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification("My Gym", "All Sport Resources are restocked and ready to collect!", (int) (duration.TotalSeconds / resourceCooldownFinishNotificationDenominator));
			Debug.LogFormat("Set local notification for event '{0}' to (local time) {1}", "sport resources cooldown finished", System.DateTime.Now + System.TimeSpan.FromSeconds(duration.TotalSeconds / resourceCooldownFinishNotificationDenominator));
		}

		void SetLaneQuestCooldownFinishNotification (System.TimeSpan duration)
		{
			if (!isLaneQuestCooldownFinishNotificationEnabled)
			{
				Debug.LogWarning("LaneQuestCooldownFinishNotification setting is disabled, skip notification installation...");
				return;
			}

			if (duration.TotalSeconds <= 0)
				return;

			SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification("My Gym", "DON'T MISS! New Sport Events has just started!", (int) (duration.TotalSeconds / laneQuestCooldownFinishNotificationDenominator));
			Debug.LogFormat("Set local notification for event '{0}' to (local time) {1}", "lane quest finished cooldown state", System.DateTime.Now + System.TimeSpan.FromSeconds(duration.TotalSeconds / laneQuestCooldownFinishNotificationDenominator));
		}

		void SetLaneQuestPrepareFinishNotification (System.TimeSpan duration)
		{
			if (!isLaneQuestPrepareFinishNotificationEnabled)
			{
				Debug.LogWarning("LaneQuestPrepareFinishNotification setting is disabled, skip notification installation...");
				return;
			}

			if (duration.TotalSeconds <= 0)
				return;

			SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification("My Gym", "The Sport Event are almost over. Return to your Gym and don't miss out!", (int) (duration.TotalSeconds / laneQuestPrepareFinishNotificationDenominator));
			Debug.LogFormat("Set local notification for event '{0}' to (local time) {1}", "lane quest prepare 2h finish", System.DateTime.Now + System.TimeSpan.FromSeconds(duration.TotalSeconds / laneQuestPrepareFinishNotificationDenominator));
		}

		/// <summary>
		/// The sportsman's display name is resolved only after both early returns, so a disabled or
		/// expired notification does no data-table or localisation lookup.
		/// </summary>
		void SetSportsmanFinishExerciseNotification (Characters.PersonSportsman sportsman, System.TimeSpan duration)
		{
			if (!isSportsmanFinishExerciseNotificationEnabled)
			{
				Debug.LogWarning("SportsmanFinishExerciseNotification setting is disabled, skip notification installation...");
				return;
			}

			if (duration.TotalSeconds <= 0)
				return;

		    // The name comes from the type in currentOrNextSportsmanType, indexed into the
		    // sportsmen table, then localised by its locNameId.
		    var sportsmanName = Data.Loc.Get(Data.DataTables.instance.sportsmen[sportsman.currentOrNextSportsmanType].locNameId);
			SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification("My Gym", string.Format("YAY! {0} is ready to become a new champion!", sportsmanName), (int) (duration.TotalSeconds / sportsmanFinishExerciseNotificationDenominator));
			Debug.LogFormat("Set local notification for event '{0}' to (local time) {1}", "sportsman finished exercise", System.DateTime.Now + System.TimeSpan.FromSeconds(duration.TotalSeconds / sportsmanFinishExerciseNotificationDenominator));
		}

		void SetDailyActiveNotification(System.TimeSpan duration)
		{
			if (!isDailyActiveNotificationEnabled)
			{
				Debug.LogWarning("DailyActiveNotification setting is disabled, skip notification installation...");
				return;
			}

			if (duration.TotalSeconds <= 0)
				return;

			// Here the log comes before scheduling, unlike the other helpers; the order has no
			// effect on the result.
			Debug.LogFormat("Set local notification for event '{0}' to (local time) {1}", "daily active", System.DateTime.Now + System.TimeSpan.FromSeconds(duration.TotalSeconds / dailyActiveNotificationDenominator));
			SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification("My Gym", "How are things going in Your Gym? Today is good day to work-out!", (int)(duration.TotalSeconds / dailyActiveNotificationDenominator));
		}

		/// <summary>
		/// The room name is supplied by the caller, already chosen from the unlock level by
		/// GetRoomNameForUnlockLevel.
		/// </summary>
		void SetRoomUnlockedNotification(System.TimeSpan duration, string unlockRoomName)
		{
			if (!isRoomUnlockActiveNotificationEnabled)
			{
				Debug.LogWarning("DailyActiveNotification setting is disabled, skip notification installation...");
				return;
			}

			if (duration.TotalSeconds <= 0)
				return;

			Debug.LogFormat("Set local notification for event '{0}' to (local time) {1}", "room unlocked", System.DateTime.Now + System.TimeSpan.FromSeconds(duration.TotalSeconds / roomUnlockNotificationDenominator));
			SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification("My Gym", string.Format("Congratulation! {0} unlocked and ready to use", unlockRoomName), (int)(duration.TotalSeconds / roomUnlockNotificationDenominator));
		}

		/// <summary>
		/// Unity calls this with true when the app is backgrounded and false when it returns.
		/// Clearing first on both means a resume removes pending alerts and each pause rebuilds the
		/// set from scratch, so repeated pauses never stack duplicates.
		/// </summary>
		public void OnApplicationPause (bool pause)
		{
			try
			{
				ClearLocalNotifications();
				if (!pause)
					return;

				// Outside Game state nothing is scheduled, not even the reminder ladder.
				if (global::Core.PersistentCore.globalState != global::Core.GlobalState.Game)
					return;

				// Only the timer-based categories depend on saving being enabled; the reminder
				// ladder after this block runs either way.
				if (gameCore.isSaveEnabled)
				{
					if (gameCore.personManager != null && gameCore.personManager.persons != null)
					{
						// Visitors are every person that is not a sportsman. An empty set yields
						// now, which fails the strict later-than-now check, so nothing is
						// scheduled. For example, visitors ending 5 and 12 minutes from now give
						// one notification after 12 minutes.
						var persons = gameCore.personManager.persons.Values.Where(p => !(p is Characters.PersonSportsman)).ToArray();
						var maxTrainingTime = !persons.Any() ? System.DateTime.UtcNow : persons.Max(p => p.data.exerciseEndTime);
						if (maxTrainingTime > System.DateTime.UtcNow)
						{
							SetVisitorFinishExerciseNotification(maxTrainingTime - System.DateTime.UtcNow);
						}
					}

					if (gameCore.equipmentManager != null && gameCore.equipmentManager.equipment != null)
					{
						// Sport-subtype items and items being repaired count as now, so only other
						// items still assembling can produce a later time. With no equipment this
						// is now too.
						var maxEquipAssemblyTime = gameCore.equipmentManager.equipment.Count == 0 ? System.DateTime.UtcNow : gameCore.equipmentManager.equipment.Max(e => e.Value.data.estateType.itemType != Data.Estate.EstateType.Subtype.Sport && !e.Value.data.isRepairing ? e.Value.data.assemblyEndTime : System.DateTime.UtcNow);
						if (maxEquipAssemblyTime > System.DateTime.UtcNow)
						{
							SetEquipAssemblyNotification(maxEquipAssemblyTime - System.DateTime.UtcNow);
						}
					}

					if (gameCore.quests != null && gameCore.quests.dailyQuests != null && gameCore.quests.dailyQuests.quests != null)
					{
						// A quest without a timer counts as 0 seconds. With quests at 300 s and
						// 7200 s remaining, one notification is set for 7200 s; if all quests are
						// at 0, none is set.
						var dailyQuestsFinishCooldown = gameCore.quests.dailyQuests.quests.Count > 0 ? gameCore.quests.dailyQuests.quests.Max(e => e.timer?.secondsToFinish ?? 0f) : 0f;
						if (dailyQuestsFinishCooldown > 0)
						{
							SetDailyQuestNotification(System.TimeSpan.FromSeconds(dailyQuestsFinishCooldown));
						}
					}

					if (gameCore.shopUltimate != null && gameCore.shopUltimate.itemsSportResources != null)
					{
						// Items without a timer count as 0, and so does an empty list.
						var maxSportResourceCooldownTime = gameCore.shopUltimate.itemsSportResources.Count > 0 ? gameCore.shopUltimate.itemsSportResources.Max(res => gameCore.shopUltimate.GetTimeForItem(res)?.secondsToFinish ?? 0f) : 0f;
						if (maxSportResourceCooldownTime > 0)
						{
							SetResourceCooldownFinishNotification(System.TimeSpan.FromSeconds(maxSportResourceCooldownTime));
						}
					}

					if (gameCore.personManager != null)
					{
						// Only sportsmen with a workout exercise take part. With none, the time is
						// now and the later-than-now check skips scheduling.
						var sportsmen = gameCore.personManager.sportsmen.members;
						var menWithExercises = sportsmen.Where(sportsman => sportsman.data.workoutExercise != null).ToList();
						var maxTrainingTime = menWithExercises.Count > 0 ? menWithExercises.Max(s => s.data.exerciseEndTime) : System.DateTime.UtcNow;

						if (maxTrainingTime > System.DateTime.UtcNow)
						{
							// The sportsman is looked up again by matching end time so his name
							// can go into the message. If several share the latest time, the first
							// in list order is used. The maximum came from this same list, so a
							// match exists whenever this branch is reached.
							var maxTrainingMan = menWithExercises.FirstOrDefault(sportsman => sportsman.data.exerciseEndTime == maxTrainingTime);

							if (maxTrainingMan == null)
							{
								Debug.LogError("Can't set notification - can't find needed sportsman (impossible bug!)");
							}
							else
							{
								SetSportsmanFinishExerciseNotification(maxTrainingMan, maxTrainingTime - System.DateTime.UtcNow);
							}
						}
					}

					// In the waiting state the notification fires when the cooldown timer ends.
					var laneQuest = gameCore.sportLaneQuest.currentLaneQuest;
					if (laneQuest.state == Facades.LaneQuestState.WaitForNewQuests && laneQuest.currentStateTimer.secondsToFinish > 0)
					{
						SetLaneQuestCooldownFinishNotification(laneQuest.currentStateTimer.timeSpan);
					}

					// Both conditions must hold. With 5 hours left in progress accumulation, the
					// notification fires after 3 hours, two hours before the end. Exactly 120
					// minutes or less schedules nothing because the comparison is strict.
					if (laneQuest.state == Facades.LaneQuestState.ProgressAccumulation)
					if (laneQuest.currentStateTimer.timeSpan.TotalMinutes > 120)
					{
						SetLaneQuestPrepareFinishNotification(laneQuest.currentStateTimer.timeSpan - System.TimeSpan.FromHours(2));
					}
				
					// The unlock timer belongs to the sport club room. A null timer or one with no
					// time left is skipped.
					string sportRoomName = gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.SportClub);
					global::Core.Timer.TimerFloat timer = gameCore.roomManager.GetUnlockTimer(sportRoomName);
					if (timer != null && timer.secondsToFinish > 0)
					{
						// The next expansion level picks the room name shown in the message.
						var unlockLevel = gameCore.roomManager.GetNextExpandUnlockLevel(sportRoomName);
						var roomNameForUnlock = GetRoomNameForUnlockLevel(unlockLevel);
						SetRoomUnlockedNotification(timer.timeSpan, roomNameForUnlock);
					}
				}

				// Eleven reminders run from 2 hours to 30 days. Each is scheduled independently,
				// and all durations are positive, so with the flag enabled every one is queued.
				SetDailyActiveNotification(System.TimeSpan.FromHours(2));
				SetDailyActiveNotification(System.TimeSpan.FromHours(8));
				SetDailyActiveNotification(System.TimeSpan.FromDays(1));
				SetDailyActiveNotification(System.TimeSpan.FromDays(2));
				SetDailyActiveNotification(System.TimeSpan.FromDays(3));
				SetDailyActiveNotification(System.TimeSpan.FromDays(5));
				SetDailyActiveNotification(System.TimeSpan.FromDays(7));
				SetDailyActiveNotification(System.TimeSpan.FromDays(10));
				SetDailyActiveNotification(System.TimeSpan.FromDays(14));
				SetDailyActiveNotification(System.TimeSpan.FromDays(21));
				SetDailyActiveNotification(System.TimeSpan.FromDays(30));
			}
			catch (System.Exception ex)
			{
				Debug.Log(ex.ToString());
			}
		}

		/// <summary>
		/// Levels 1 and 2 map to named halls. Any other value, including 0 or negatives, falls back
		/// to the general sport club name.
		/// </summary>
		private string GetRoomNameForUnlockLevel(int unlockLevel)
		{
			switch (unlockLevel)
			{
				case 1:
					return "Martial Arts Hall";
				case 2:
					return "Racket Sports Hall";
				default:
					return "Sport Club";
			}
		}
	}
}
