/*
 * Lists the two choices for linking a social network. OnSendFriendsComplete defaults its action to
 * SaveCurrent.
 */
namespace Core.Network
{
    public enum LinkSocialNetworkAction
    {
        Restore,
        SaveCurrent,
    }

}
