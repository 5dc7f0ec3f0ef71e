/*
 * Table row for a rank achievement: its type, goal, id and reward.
 */
namespace Data {
    public class RankAchievementTableData {
        public int rank;

        public RankAchievementType type;
        public int goal;
        public int id;
        public int reward;

    }
}
