/*
 * Holds the values for one assistant level: the experience needed to advance, and caps on clients,
 * objectives and coins.
 */
using UnityEngine;
using Data;
using Data.Person;
using Data.Room;

namespace Data
{
    public class AssistantLevelUpData
    {
        public int level;
        public int expToLevelUp;

        public int maxClients;
        public int maxObjectivesToLevelUp;
        public int maxCoins;
    }
}
