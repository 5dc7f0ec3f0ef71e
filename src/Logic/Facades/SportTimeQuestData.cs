using Core.Analytics;
using Core.Timer;
using Data;
using Newtonsoft.Json;

namespace Logic.Facades
{
	/// <summary>
	/// Persists the cooldown timer that is armed when a completed time quest is claimed.
	/// </summary>
	public class SportTimeQuestData : SportQuestData
	{
		[JsonProperty]
		public TimerFloat newQuestTimer;
	}
}
