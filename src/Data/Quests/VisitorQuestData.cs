/*
 * Quest tied to one visitor by id. It extends the base quest state and keeps its reference
 * tracking.
 */
using UnityEngine;
using Data.Person;
using Core.Timer;
using Newtonsoft.Json;

namespace Data.Quests {
	[JsonObject(MemberSerialization = MemberSerialization.OptIn, IsReference = true)]
	public class VisitorQuestData : BaseQuestData {

        [JsonProperty]
        public int visitorId;

		/// <summary>
		/// Json.NET builds instances through this constructor, matching the visitorId parameter to
		/// the saved value.
		/// </summary>
		public VisitorQuestData(int visitorId) {
			this.visitorId = visitorId;
		}


	}
}
