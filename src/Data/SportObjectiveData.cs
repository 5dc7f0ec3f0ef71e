using Data.Person;
using Data.Quests;
using Newtonsoft.Json;
using System;

namespace Data
{
	public class SportObjectiveData : BaseQuestObjectiveData, IComparable<SportObjectiveData>
	{
		[JsonProperty]
		public SportsmanType sportsmanType;

		/// <summary>
		/// Orders by ascending goal. Subtraction can overflow for extreme values.
		/// </summary>
		public int CompareTo(SportObjectiveData other)
		{
			return this.iterationsGoal - other.iterationsGoal;
		}
	}
}
