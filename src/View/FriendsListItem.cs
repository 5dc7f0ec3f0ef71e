/*
 * Fills one row of the friends list through its generic view's named children. The three setters
 * write the avatar, level and name. The two Setup methods switch the row between a friend row,
 * which shows avatar, level and name and hides "addFriend", and the invite row, which shows only
 * "addFriend" with localized text.
 */
using UnityEngine;
using View.UI.Base;

namespace View
{
    /// <summary>
    /// A friend row (avatar, level, name), or the row that invites new friends.
    /// </summary>
    public class FriendsListItem : UIBaseViewListItem
    {
        /// <summary>
        /// False until SetupAddFriends runs; SetupFriendView clears it again, so IsAddFriend
        /// reports whichever setup ran last.
        /// </summary>
        private bool isAddFriend;

        public Sprite FriendAvatar
        {
            set { genericView.SetSprite("avatar", value); }
        }

        public int FriendLevel
        {
            set { genericView.SetText("level", value.ToString()); }
        }

        public string FriendName
        {
            set { genericView.SetText("name", value); }
        }

        public void SetupFriendView()
        {
            isAddFriend = false;
            genericView.SetActive("avatar", true);
            genericView.SetActive("level", true);
            genericView.SetActive("name", true);
            genericView.SetActive("addFriend", false);
        }

        public void SetupAddFriends()
        {
            isAddFriend = true;
            genericView.SetActive("avatar", false);
            genericView.SetActive("level", false);
            genericView.SetActive("name", false);
            genericView.SetText("addFriend", Data.Loc.Get("friendsAddFriend"));
            genericView.SetActive("addFriend", true);
        }

        public bool IsAddFriend()
        {
            return isAddFriend;
        }
    }
}
