// Stand-in for UnityEngine.SystemLanguage (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // The device's language; its name is matched against the languageId column of the
    // localisation languages table.
    public enum SystemLanguage
    {
        Arabic,
        Chinese,
        Czech,
        Danish,
        Dutch,
        English,
        Finnish,
        French,
        German,
        Greek,
        Italian,
        Japanese,
        Korean,
        Norwegian,
        Polish,
        Portuguese,
        Russian,
        Spanish,
        Swedish,
        Turkish,
        Ukrainian,
        ChineseSimplified,
        ChineseTraditional,
        Unknown,
    }
}
