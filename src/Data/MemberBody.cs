/*
 * One row of the member body table. It holds the player level range the row applies to, sex and
 * race codes, and head, top and bottom mesh indices. It also holds reward and visit counts and
 * default stats and energy. Every field except id is bound to a named CSV column, and returnDelay
 * is kept as raw text that is not parsed here.
 */
namespace Data
{
    public class MemberBody
    {
        public int id;
        [FileSystem.CSVName("player level min")]
        public int playerLevelMin;
        [FileSystem.CSVName("player level max")]
        public int playerLevelMax;
        [FileSystem.CSVName("Name")]
        public string name;
        /// <summary>
        /// Sex and race are stored as plain integers, not as the PersonAppearance enums.
        /// </summary>
        [FileSystem.CSVName("Member sex")]
        public int sex;
        [FileSystem.CSVName("Member race")]
        public int race;
        [FileSystem.CSVName("body head mesh")]
        public int headMesh;
        [FileSystem.CSVName("body top mesh")]
        public int topMesh;
        [FileSystem.CSVName("body bot mesh")]
        public int bottomMesh;
        [FileSystem.CSVName("reward cash per star")]
        public int rewardCashPerStar;
        [FileSystem.CSVName("overall visits")]
        public int overallVisits;
        [FileSystem.CSVName("return delay")]
        public string returnDelay;
        [FileSystem.CSVName("Quest index")]
        public int questIndex;
        [FileSystem.CSVName("npc lvl")]
        public int npcLevel;
        [FileSystem.CSVName("body type")]
        public int bodyType;
        [FileSystem.CSVName("Default Torso")]
        public int defaultTorso;
        [FileSystem.CSVName("Default Cardio")]
        public int defaultCardio;
        [FileSystem.CSVName("Default Arms")]
        public int defaultArms;
        [FileSystem.CSVName("Default Legs")]
        public int defaultLegs;
        [FileSystem.CSVName("Default Energy")]
        public int defaultEnergy;
    }
}
