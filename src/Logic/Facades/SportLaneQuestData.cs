using Core.Analytics;
using Core.Timer;
using Data;
using Newtonsoft.Json;

namespace Logic.Facades
{
	/// <summary>
	/// Adds a persisted claimed flag to the common sport quest data.
	/// </summary>
	public class SportLaneQuestData : SportQuestData
	{
		[JsonProperty]
		public bool isQuestClaimed;
	}
}
