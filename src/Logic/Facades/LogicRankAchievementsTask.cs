using Data;

namespace Logic.Facades
{
    /// <summary>
    /// One rank achievement as the achievements window shows it: texts, reward and progress of its
    /// saved task data.
    /// </summary>
    public class LogicRankAchievementsTask
    {
        public RankAchievementsTaskData data { get; private set; }

        public LogicRankAchievementsTask(RankAchievementsTaskData data)
        {
            this.data = data;
        }

        public RankAchievementType type { get { return data.task.type; } }
        public string title { get { return data.GetTitle(); } }
        public string subTitle { get { return data.GetSubTitle(); } }

        /// <summary>
        /// The hint repeats the title; its text is the type's "Hint" entry when the localisation
        /// has one, else the subtitle.
        /// </summary>
        public string hintTitle { get { return data.GetTitle(); } }
        public string hintDesc
        {
            get
            {
                string key = data.task.type.ToString() + "Hint";
                return Loc.Exists(key) ? Loc.Get(key) : data.GetSubTitle();
            }
        }

        public int reward { get { return data.task.reward; } }
        public string steps { get { return data.steps; } }
        public float progress { get { return data.progress; } }
        public bool completed { get { return data.completed; } }
        public bool claimed { get { return data.claimed; } }
        public bool completedAndClaimed { get { return completed && claimed; } }
    }
}
