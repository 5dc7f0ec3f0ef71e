using System;
using Core.Network.Core;
using UnityEngine;

namespace Core.Network.Friends
{
    /// <summary>
    /// A friend in the friends list: either one the server lists (with a profile whose save can be
    /// visited) or the premade character (a dummy, whose club is a bundled demo level).
    /// </summary>
    public class Friend
    {
        public enum Gender
        {
            Male,
            Female,
        }

        /// <summary>
        /// The premade character as set in the inspector.
        /// </summary>
        [Serializable]
        public class Desc
        {
            public string name;
            public int level = 1;
            public Gender gender;
            public Sprite avatar;
        }

        /// <summary>
        /// Raised with the new picture when the avatar arrives after the list was handed out.
        /// </summary>
        public Action<Sprite> onAvatarUpdated;

        public string profileId { get; private set; }
        public bool isDummy { get; private set; }
        public string name { get; private set; }
        public int level { get; private set; }
        public Gender gender { get; private set; }
        /// <summary>
        /// The social network and the friend's user ID there, where the avatar comes from.
        /// </summary>
        public string network { get; private set; }
        public string networkUserId { get; private set; }

        Sprite avatar_;

        /// <summary>
        /// Null until a picture is known; setting it raises onAvatarUpdated.
        /// </summary>
        public Sprite avatar
        {
            get { return avatar_; }
            set
            {
                avatar_ = value;
                if (onAvatarUpdated != null)
                    onAvatarUpdated(value);
            }
        }

        /// <summary>
        /// The premade (dummy) friend.
        /// </summary>
        public Friend(Desc desc)
        {
            isDummy = true;
            profileId = string.Empty;
            name = desc.name;
            level = desc.level;
            gender = desc.gender;
            avatar_ = desc.avatar;
            network = string.Empty;
            networkUserId = string.Empty;
        }

        /// <summary>
        /// A friend the server listed.
        /// </summary>
        public Friend(FriendInfo info)
        {
            isDummy = false;
            profileId = info.profileId ?? string.Empty;
            name = info.name ?? string.Empty;
            level = info.level;
            gender = Gender.Male;
            network = info.network ?? string.Empty;
            networkUserId = info.networkUserId ?? string.Empty;
        }
    }
}
