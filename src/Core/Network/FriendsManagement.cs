using System.Collections.Generic;
using UnityEngine;
using Core.Network.Core;

namespace Core.Network
{
    public enum DownloadFriendSaveStatus
    {
        OK,
        Failed
    }

    /// <summary>
    /// This differs from the one-argument OnSendFriendsComplete in Core.Network.Core. The namespace
    /// a file imports decides which of the two it binds to.
    /// </summary>
    public delegate void OnSendFriendsComplete(SendFriendsStatus status, LinkSocialNetworkStatus linkStatus, LinkSocialNetworkAction actionChosen = LinkSocialNetworkAction.SaveCurrent);
    public delegate void OnDownloadFriendSaveComplete(DownloadFriendSaveStatus status);

}

namespace Core.Network.Friends
{

    public delegate void OnGetFriendsFinished(List<Friend> friends);

    /// <summary>
    /// Manages in-game friend jobs and the friends list.
    /// </summary>
    public interface IFriendsManager
    {
        /// <summary>
        /// Starts periodic jobs during game.
        /// </summary>
        void StartInGameJobs();

        /// <summary>
        /// Cancells every pending request.
        /// Should be called, before scene is changed.
        /// </summary>
        void CancelAllInGameOperations();

        /// <summary>
        /// Gets the list of friends.
        /// </summary>
        void GetFriendsList(OnGetFriendsFinished onComplete);
    }

}
