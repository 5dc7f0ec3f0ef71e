using System.Linq;
using Data;
using Data.Person;
using Logic.Facades.LaneQuest;

namespace Logic.Facades
{
	public class SingleSportLaneQuest : SportQuest<SportLaneQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData>
	{
		public SingleSportLaneQuest(SportLaneQuestData data) : base(data)
		{
		}

		/// <summary>
		/// Lists only the objectives whose goal exceeds the number of matching idle, entering or
		/// finished sportsmen, each with the shortfall. Example: goal 5 with 3 available gives
		/// count 2.
		/// </summary>
		public SportsmanCostUnit[] GetRequiredSportsmen(LogicSportsmen sportsmanManager)
		{
			// Only objectives with a positive shortfall are kept, so every count below is at least
			// 1.
			SportObjectiveLogic<SportObjectiveData>[] array = Enumerable.Where<SportObjectiveLogic<SportObjectiveData>>(this.objectives, (SportObjectiveLogic<SportObjectiveData> o) => o.iterationsGoal > sportsmanManager.GetSportsmanCount(o.sportsmanType, null, new PersonState[]
			{
				PersonState.Idle,
				PersonState.Entering,
				PersonState.ExerciseComplete
			})).ToArray<SportObjectiveLogic<SportObjectiveData>>();
			SportsmanCostUnit[] array2 = new SportsmanCostUnit[array.Length];
			for (int i = 0; i < array.Length; i++)
			{
				int sportsmanCount = sportsmanManager.GetSportsmanCount(array[i].sportsmanType, null, new PersonState[]
				{
					PersonState.Idle,
					PersonState.Entering,
					PersonState.ExerciseComplete
				});
				array2[i].sportsmanType = array[i].sportsmanType;
				array2[i].count = array[i].iterationsGoal - sportsmanCount;
			}
			return array2;
		}
	}
}
