using Core.Timer;

namespace Logic.Facades
{
	/// <summary>
	/// Every constructor zeroes the struct first, so fields it does not set stay at their defaults:
	/// unlockLevel 0, a default timer, the default lock type.
	/// </summary>
	public struct SportItemLockInfo
	{
		public bool isLocked;

		public SportItemLocktype lockType;

		public TimerFloat timer;

		public int unlockLevel;

		public SportItemLockInfo(bool isLocked, SportItemLocktype lockType, int unlockLevel)
		{
			this = default(SportItemLockInfo);
			this.isLocked = isLocked;
			this.lockType = lockType;
			this.unlockLevel = unlockLevel;
		}

		public SportItemLockInfo(bool isLocked, SportItemLocktype lockType, TimerFloat timer)
		{
			this = default(SportItemLockInfo);
			this.isLocked = isLocked;
			this.lockType = lockType;
			this.timer = timer;
		}

		public SportItemLockInfo(bool isLocked, SportItemLocktype lockType)
		{
			this = default(SportItemLockInfo);
			this.isLocked = isLocked;
			this.lockType = lockType;
		}

		public SportItemLockInfo(bool isLocked)
		{
			this = default(SportItemLockInfo);
			this.isLocked = isLocked;
		}
	}
}
