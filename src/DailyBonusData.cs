/*
 * Serializable daily bonus progress: a day index and a user-accepted flag.
 */
using UnityEngine;
using Newtonsoft.Json;

[JsonObject]
public class DailyBonusData {
    public int dayIdx = 0;
    public bool acceptedByUser = false;
}
