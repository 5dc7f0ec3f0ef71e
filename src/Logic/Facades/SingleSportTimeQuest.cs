using Core.Analytics;
using Core.Timer;
using Data;
using Logic.Quests;

namespace Logic.Facades
{
	public class SingleSportTimeQuest : SportQuest<SportTimeQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData>
	{
		public TimerFloat newQuestTimer
		{
			get
			{
				return this.data.newQuestTimer;
			}
			set
			{
				this.data.newQuestTimer = value;
			}
		}

		public SingleSportTimeQuest(SportTimeQuestData data) : base(data)
		{
		}

		/// <summary>
		/// Arms a fresh 60-second timer only when a completed quest is claimed. The timer is set
		/// before the base claim runs.
		/// </summary>
		public override bool Claim()
		{
			if (base.completed)
			{
				this.data.newQuestTimer = new TimerFloat(60f);
			}
			return base.Claim();
		}
	}
}
