/*
 * Rank reward entries, an empty achievement type, and rank progress. The progress tracks the
 * current rank, starting at 1, and a list of task data.
 */
using System.Collections.Generic;


using View.UI;
using View;

namespace Data {
    public  class RankReward {
        public int reward;
        public string name;
    }


    public class RankAchievement {
    }

    


    public class RankAchievementsData {

        public int currentRank = 1;
        public List<RankAchievementsTaskData> tasksData = new List<RankAchievementsTaskData>();
    }
}
