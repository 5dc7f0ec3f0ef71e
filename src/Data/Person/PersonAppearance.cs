/*
 * Describes how a person looks: an array of body parts, each with a mesh and clothes index, plus
 * gender, race, visible mood, body type and view type.
 */
namespace Data.Person
{
    public class PersonAppearance
    {
        public enum Gender { Male, Female }
        public enum Race { White, Black }
        public enum VisibleMood { Good, Neutral, Sad }
        public enum BodyType { Fat, Normal, Strong }
        public enum ViewType { Gym, Premium, Street, SportClub }

        public class BodyPart
        {
            public enum PartType { Head, Torso, Legs }

            public int meshIdx;
            public int clothesIdx;
        }

        public BodyPart[] bodyParts;
        public Gender gender;
        public Race race;
        public VisibleMood visibleMood;
        public BodyType bodyType;
        public ViewType viewType;
    }
}
