/*
 * Declares the completion callbacks for login, social-network linking, friends, profile download
 * and upload, friend sends, score sends and purchase verification. Each passes its own status enum
 * first, and some add the data that came back with it.
 */
namespace Core.Network.Core
{
    /// <summary>
    /// Along with the status and login data, the login callback passes a flag telling whether the
    /// client ID is new.
    /// </summary>
    public delegate void OnLoginComplete(LoginStatus status, LoginData loginData, bool isNewClientID);
    public delegate void OnLinkSocialNetworkComplete(LinkSocialNetworkStatus status);
    public delegate void OnGetFriendsComplete(
        GetFriendsStatus status,
        NetworkInfo[] networks,
        FriendInfo[] friends);
    /// <summary>
    /// The download and upload callbacks both carry NetworkFileTimeStamps. The download one passes
    /// the fetched files' stamps and the upload one passes the sent files' stamps.
    /// </summary>
    public delegate void OnGetProfileDataComplete(
        GetProfileDataStatus status,
        NetworkFileTimeStamps downloadTimeStamps);

    public delegate void OnGetFriendProfileDataComplete(GetProfileDataStatus status);
    public delegate void OnSendProfileDataComplete(SendProfileDataStatus status,
        NetworkFileTimeStamps uploadTimeStamps);
    public delegate void OnSendFriendsComplete(SendFriendsStatus status);
    /// <summary>
    /// Score results come back as two ScoreboardPlayerInfo arrays, named top and local.
    /// </summary>
    public delegate void OnSendScoresComplete(
        SendScoresStatus status,
        ScoreboardPlayerInfo[] top,
        ScoreboardPlayerInfo[] local);
    public delegate void OnPurchaseVerificationComplete(PurchaseVerificationStatus status);
}
