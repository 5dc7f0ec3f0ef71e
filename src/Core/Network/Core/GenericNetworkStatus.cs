namespace Core.Network.Core
{
    /// <summary>
    /// Network state shared by every request: boot, login and the API calls. Every per-request
    /// status enum starts with these nine values under the same numbers, so a boot failure is
    /// passed on by a numeric cast. The values that only some enums have keep one number per name
    /// across all of them: UnknownUser 9, Invalid 10, NoProfile 11, FileIOError 12,
    /// UploadFailed 13, UpdateOK 14, AccessDenied 15, InvalidRequest 16.
    /// </summary>
    public enum GenericNetworkStatus
    {
        OK = 0,
        ConnectionFailed = 1,
        NetworkUnavailable = 2,
        NotInitialized = 3,
        NoApplication = 4,
        OutdatedVersion = 5,
        TooHighVersion = 6,
        ServerMaintenance = 7,
        InvalidResponse = 8,
    }
}
