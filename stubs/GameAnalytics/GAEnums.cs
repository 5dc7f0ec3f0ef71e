using UnityEngine;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// Each enum in this file reserves 0 for Undefined. An unset field therefore reads as Undefined
    /// rather than Debug, Source, male or Start.
    /// </summary>
    public enum GAErrorSeverity
    {
        Undefined   = 0,
        Debug       = 1, // Debug.
        Info        = 2, // Info.
        Warning     = 3, // Warning.
        Error       = 4, // Error.
        Critical    = 5, // Critical.
    }

    public enum GAResourceFlowType
    {
        Undefined   = 0,
        Source      = 1, // add to your balance.
        Sink        = 2, // remove from your balance.
    }

    public enum GAGender
    {
        Undefined   = 0,
        male        = 1, // Male gender.
        female      = 2, // Female gender.
    }

    public enum GAProgressionStatus
    {
        Undefined   = 0,
        Start       = 1, // Progression start.
        Complete    = 2, // Alternative progression complete.
        Fail        = 3, // Progression fail.
    }
}
