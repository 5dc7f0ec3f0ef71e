using System;
using Data.PlayerProfile;

namespace Logic.Facades
{
	/// <summary>
	/// A reward entry. itemId is only used by resource rewards, and ordering is by reward type
	/// only.
	/// </summary>
	public struct SportQuestReward : IComparable<SportQuestReward>
	{
		public SportQuestRewardType rewardType;

		public ResourceType itemId;

		public int count;

		public int CompareTo(SportQuestReward other)
		{
			return this.rewardType - other.rewardType;
		}
	}
}
