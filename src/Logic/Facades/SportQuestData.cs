using Core.Analytics;
using Data;
using Data.Quests;
using Newtonsoft.Json;

namespace Logic.Facades
{
	/// <summary>
	/// Defaults to the Sport type, an empty type id and no rewards, so new data has no null fields.
	/// </summary>
	public class SportQuestData : BaseQuestData
	{
		[JsonProperty]
		public string questTypeId = string.Empty;

		[JsonProperty]
		public SportQuestReward[] rewards = new SportQuestReward[0];

		public SportQuestData() : base()
		{
			base.type = QuestType.Sport;
			this.questTypeId = string.Empty;
		}
	}
}
