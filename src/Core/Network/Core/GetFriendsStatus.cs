namespace Core.Network.Core
{
    /// <summary>
    /// Result of a friends list request. The first nine values are the same in every network status
    /// enum, so a boot failure can be cast from GenericNetworkStatus; the values after them keep one
    /// number per name across the enums (see GenericNetworkStatus).
    /// </summary>
    public enum GetFriendsStatus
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
        UnknownUser = 9,
    }
}
