/*
 * Saved result of assistant work: an int array of clients, a finish time, experience and coin
 * rewards, and a trained-clients count. IsReference makes Json.NET write shared instances once and
 * refer to them by id.
 */
using Logic.Quests;
using UnityEngine;
using Core.Assets;
using Core;
using Core.Timer;
using Data.Person;
using System;
using Data.PlayerProfile;
using View.UI;
using View;
using Data.Quests;
using Newtonsoft.Json;

namespace Data.Quests {
    [JsonObject(MemberSerialization = MemberSerialization.OptIn, IsReference = true)]
    public class AssistantWorkData {
        [JsonProperty] public int[] clients;
        [JsonProperty] public DateTime workFininshTime; 
        [JsonProperty] public int rewardExpirience = 0;
        [JsonProperty] public int rewardCoins = 0;
        [JsonProperty] public int trainClientsCount = 0;
    }
}
