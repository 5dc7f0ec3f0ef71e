using System;
using Data.Person;
using Data.Person.Info;

namespace View.Actors.Setup
{
    /// <summary>
    /// Which persons a character setup is for: persons whose class (or a base class) is named
    /// personTypeName ("PersonVisitor", "PersonSportsman", "PersonAssistant", ...; empty: any),
    /// optionally of one gender only.
    /// </summary>
    [Serializable]
    public class CharacterTypeKey
    {
        public string personTypeName = string.Empty;
        public bool anyGender = true;
        public PersonAppearance.Gender gender;

        public bool MatchPerson(IPersonInfo personInfo)
        {
            if (personInfo == null)
            {
                return false;
            }
            if (!anyGender && (personInfo.appearance == null || personInfo.appearance.gender != gender))
            {
                return false;
            }
            if (string.IsNullOrEmpty(personTypeName))
            {
                return true;
            }
            for (Type type = personInfo.GetType(); type != null; type = type.BaseType)
            {
                if (type.Name == personTypeName)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
