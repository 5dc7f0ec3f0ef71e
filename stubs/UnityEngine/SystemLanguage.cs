// Stand-in for UnityEngine.SystemLanguage (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // The device's language; its name is matched against the languageId column of the
    // localisation languages table.
    public enum SystemLanguage
    {
        English,
        Russian,
    }
}
