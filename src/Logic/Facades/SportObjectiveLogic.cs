using System;
using Data;
using Data.Person;
using Logic.Quests;

namespace Logic.Facades
{
	/// <summary>
	/// Wraps objective data. Its comparison orders objectives by descending goal, the reverse of
	/// the data's order.
	/// </summary>
	public class SportObjectiveLogic<TObjectiveLogic> : BaseQuestObjectiveLogic<TObjectiveLogic>, IComparable<SportObjectiveLogic<TObjectiveLogic>> where TObjectiveLogic : SportObjectiveData
	{
		public SportsmanType sportsmanType
		{
			get
			{
				return base.data.sportsmanType;
			}
		}

		public override int iterationsGoal
		{
			get
			{
				return base.data.iterationsGoal;
			}
		}

		public SportObjectiveLogic(TObjectiveLogic data) : base(data)
		{
		}

		public int CompareTo(SportObjectiveLogic<TObjectiveLogic> other)
		{
			// Reversed operands put larger goals first.
			return other.iterationsGoal - this.iterationsGoal;
		}
	}
}
