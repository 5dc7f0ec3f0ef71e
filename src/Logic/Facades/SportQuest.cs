using System;
using System.Linq;
using Core.Analytics;
using Core.Timer;
using Data;
using Logic.Facades.LaneQuest;
using Logic.Quests;

namespace Logic.Facades
{
	public class SportQuest<TQuestData, TObjectiveLogic, TObjectiveData> : BaseQuestLogicWithObjectives<TQuestData, TObjectiveLogic, TObjectiveData>, IComparable<SportQuest<TQuestData, TObjectiveLogic, TObjectiveData>> where TQuestData : SportQuestData where TObjectiveLogic : SportObjectiveLogic<TObjectiveData> where TObjectiveData : SportObjectiveData
	{
		public string questTypeId
		{
			get
			{
				return this.data.questTypeId;
			}
			set
			{
				this.data.questTypeId = value;
			}
		}

		public SportQuestReward[] rewards
		{
			get
			{
				return this.data.rewards;
			}
		}

		public SportQuest(TQuestData data) : base(data)
		{
		}

		/// <summary>
		/// Completes the current objective 10 steps at a time until the quest reports completed.
		/// This loops forever if the steps never complete it.
		/// </summary>
		public void ForceComplete()
		{
			while (!base.completed)
			{
				base.currentObjective.CompleteSteps(10);
			}
		}

		public void AddObjective(TObjectiveLogic objectiveLogic)
		{
			base.AddObjective(objectiveLogic);
		}

		/// <summary>
		/// Orders quests by the total goal across all their objectives, ascending.
		/// </summary>
		public int CompareTo(SportQuest<TQuestData, TObjectiveLogic, TObjectiveData> other)
		{
			return Enumerable.Sum<TObjectiveLogic>(base.objectives, (TObjectiveLogic o) => o.iterationsGoal) - Enumerable.Sum<TObjectiveLogic>(other.objectives, (TObjectiveLogic o) => o.iterationsGoal);
		}
	}
}
