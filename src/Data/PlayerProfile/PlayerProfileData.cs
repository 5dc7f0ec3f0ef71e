/*
 * Player currencies, level, experience, flags and a fatigue timer. The public constructor keeps
 * the field initializers and sizes the timer from its argument. The JSON constructor sets
 * defaults, including fitPoints 9999 and a zero-length timer, which saved values then overwrite.
 */
using UnityEngine;
using Core.Timer;
using Newtonsoft.Json;



namespace Data.PlayerProfile{
    public class PlayerProfileData
    {
        public int coins = 99999999;
        public int fitBucks = 99999999;
        public int fitPoints = 0;
        public int level = 1;
        public int experience = 0;
        public bool alreadyRateUs = false;
        public bool wasConnectToFacebook = false;

        public TimerFloat fatigue;

        public PlayerProfileData(float fatigueTimeSeconds)
        {
            fatigue = new TimerFloat(fatigueTimeSeconds);
        }

        [JsonConstructor]
        protected PlayerProfileData() {
            coins = 99999999;
            fitBucks = 99999999;
            fitPoints = 9999;
            level = 1;
            experience = 0;
            alreadyRateUs = false;
            wasConnectToFacebook = false;
            fatigue = new TimerFloat(0);
        }
    }
}
