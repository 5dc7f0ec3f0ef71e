/*
 * Declares static events for profile updates, level-ups, new days, daily bonus claims and storage
 * changes; each nested Delegate fixes the handler signature, and the extra type arguments match
 * its parameters.
 */
using Core.EventSystem;

namespace Logic.Player
{
	public class PlayerProfileUpdatedEvent : StaticEvent<PlayerProfileUpdatedEvent.Delegate>
	{
		public delegate void Delegate();
	}

	public class LevelUpEvent : StaticEvent<LevelUpEvent.Delegate, int>
	{
		public delegate void Delegate(int lvl);
	}

	public class NewDayEvent : StaticEvent<NewDayEvent.Delegate, int>
	{
		public delegate void Delegate(int days);
	}

	public class DailyBonusClaimed : StaticEvent<DailyBonusClaimed.Delegate>
	{
		public delegate void Delegate();
	}

	public class StorageUpdatedEvent : StaticEvent<StorageUpdatedEvent.Delegate, int, int, float>
	{
		public delegate void Delegate(int countTotal, int capacity, float capacityRatio);
	}
}
