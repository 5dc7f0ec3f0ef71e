/*
 * Record that pairs a starting level with a quests count.
 */
using UnityEngine;
using Data;
using Data.Person;

namespace Data
{
    public class LaneQuestsCount
    {
        public int startLevel;
        public int questsCount;
    }
}
