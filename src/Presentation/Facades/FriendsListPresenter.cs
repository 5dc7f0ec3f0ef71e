/*
 * Drives a friends list screen: the view's first slot holds a premade character, the middle slots
 * hold fetched friends, and the last slot is an add-friend entry, with taps and buttons routed to
 * the bound friends-list logic. Awake and Start wire view events and build the premade friend,
 * while Subscribe, called through the bridge binding, stores the logic and hooks the invite and
 * connect buttons. UpdateView lays out the fixed slots and, unless a fetch is outstanding, asks
 * the logic for friends; the callback caches them and redraws. The pendingLogin flag disables the
 * connect button during a login, and pendingFriendsListUpdate stops a second fetch from starting.
 */
using Bridge;
using Core;
using Core.SocialAPI;
using Data;
using Logic.Facades;
using Presentation.Base;
using UnityEngine;
using View.UI.Base;

namespace Presentation.Facades
{

    [BindBridgeInterface(typeof(FriendsListLogic))]
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Friends List")]
    public class FriendsListPresenter : BasePresentationFacade<FriendsListLogic>
    {

        /// <summary>
        /// Built into the friend shown in slot 0 during Start; fetched data never replaces it.
        /// </summary>
        public Core.Network.Friends.Friend.Desc premadeCharacter;

        /// <summary>
        /// Indexed by the integer value of a friend's gender when that friend has no avatar, so
        /// element order must follow the enum order.
        /// </summary>
        [InspectorHelpers.ReorderableList(LabelsEnumType = typeof(Core.Network.Friends.Friend.Gender))]
        public Sprite[] defaultAvatars;

        #region UI

        private View.FriendsListView view { get { return gui.friendsList; }}

        #endregion

        #region Logic

        [BindBridgeSubscribe]
        private void Subscribe(FriendsListLogic logic)
        {
            this.logic = logic;

            view.AddInviteButtonCallback(() => logic.Invite(Core.SocialAPI.SocialNetwork.Facebook));
            // When already logged in this only refreshes; otherwise it starts a login whose
            // callback refreshes.
            view.AddConnectButtonCallback(() =>
            {
                if(logic.IsSocialNetworkLoggedIn(SocialNetwork.Facebook)) {
                    UpdateView();
                }
                else {
                    ConnectToSocialNetwork();
                }
            });

        }

        #endregion

        #region Unity

        protected void Awake()
        {
            view.OnShowHandler.AddListener(UpdateView);

            // Add-friend items invite or log in; other items resolve by idx, 0 being the premade
            // friend and n being cachedFriends[n - 1], so idx 3 opens cachedFriends[2].
            view.OnItemSelected_Callback += (View.FriendsListItem item) =>
            {
                if(item.IsAddFriend()) {
                    if(logic.IsSocialNetworkLoggedIn(SocialNetwork.Facebook)) {
                        logic.Invite(SocialNetwork.Facebook);
                    } 
                    else {
                        ConnectToSocialNetwork();
                    }
                } 
                else {
                    var friend = item.idx == 0 ? dummyFriend : cachedFriends[item.idx - 1];
                    SwitchToFriendsGym(friend);
                }
            };
        }

        protected void Start() {
            // UpdateView and item selection read dummyFriend, so they rely on Start having run.
            dummyFriend = new Core.Network.Friends.Friend(premadeCharacter);
            var reward = DataTables.instance.balanceData.Social.facebookConnectReward;
            view.rewardCountTxt = reward.ToString();
        }

        #endregion

        #region Utils

        private void UpdateView()
        {
            // Two extra slots: the premade friend at index 0 and add-friend at the end, so 3
            // friends give 5 items with friends in slots 1 to 3.
            view.UpdateItemsCount((cachedFriends == null ? 0 : cachedFriends.Count) + 2);

            var dummyItem = view.items[0];
            dummyItem.idx = 0;
            dummyItem.FriendAvatar = dummyFriend.avatar;
            dummyItem.FriendLevel = dummyFriend.level;
            dummyItem.FriendName = dummyFriend.name;

            var dummyAddFriend = view.items[view.items.Count - 1];
            // The add-friend row reuses idx 0, but selection checks IsAddFriend first, so it never
            // opens the premade friend.
            dummyAddFriend.idx = 0;
            dummyAddFriend.SetupAddFriends();

            // The connect button stays disabled while a login started by ConnectToSocialNetwork is
            // unfinished.
            view.connectBtnInteractable = !pendingLogin;

            // While a fetch is outstanding, only the buttons are refreshed from the current login
            // state.
            if (!pendingFriendsListUpdate)
            {

                logic.TryToGiveFacebookConnectBonus();

                if (logic.GotFacebookConnectBonus())
                    view.UseConnectText();
                else
                    view.UseConnectWithBonusText();

                // Both buttons stay hidden until the fetch returns; then exactly one shows, invite
                // when logged in and connect otherwise.
                view.SetInviteButtonActive(false);
                view.SetConnectButtonActive(false);
                pendingFriendsListUpdate = true;
                logic.GetFriendsList((friends) =>
                {
                    pendingFriendsListUpdate = false;
                    cachedFriends = friends;
                    var fbLoggedIn = logic.IsSocialNetworkLoggedIn(SocialNetwork.Facebook);
                    view.SetInviteButtonActive(fbLoggedIn);
                    view.SetConnectButtonActive(!fbLoggedIn);
                    UpdateFriendsList();
                });
            }
            else
            {
                var fbLoggedIn = logic.IsSocialNetworkLoggedIn(SocialNetwork.Facebook);
                view.SetInviteButtonActive(fbLoggedIn);
                view.SetConnectButtonActive(!fbLoggedIn);
            }
        }

        private void UpdateFriendsList()
        {
            if(cachedFriends != null)
            {
                // Resized again because the friend count may differ from the one used when
                // UpdateView last sized the list.
                view.UpdateItemsCount((cachedFriends == null ? 0 : cachedFriends.Count) + 2);

                for (int i = 0; i < cachedFriends.Count; i++)
                {
                    var friendItem = view.items[i + 1];
                    friendItem.SetupFriendView();
                    var friend = cachedFriends[i];

                    // Avatars that arrive later are pushed into this row through the setter.
                    friend.onAvatarUpdated = CreateAvatarSetter(friendItem);

                    friendItem.idx = i + 1;
                    if (friend.avatar == null)
                    {
                        friendItem.FriendAvatar = defaultAvatars[(int)friend.gender];
                    }
                    else
                    {
                        friendItem.FriendAvatar = friend.avatar;
                    }
                    friendItem.FriendLevel = friend.level;
                    friendItem.FriendName = friend.name;
                }

                var dummyAddFriend = view.items[view.items.Count - 1];
                dummyAddFriend.idx = 0;
                dummyAddFriend.SetupAddFriends();
            }
        }
        bool pendingLogin = false;

        private void SwitchToFriendsGym(Core.Network.Friends.Friend friend)
        {
            logic.ShowFriend(friend, null);
        }

        private void ConnectToSocialNetwork()
        {
            // The callback clears the flag whatever the result and calls UpdateView, which
            // re-enables the button and fetches again.
            pendingLogin = true;
            view.connectBtnInteractable = false;
            logic.Connect(Core.SocialAPI.SocialNetwork.Facebook, (result) => {
                pendingLogin = false;
                UpdateView();
            });
        }
        #endregion

        private bool          pendingFriendsListUpdate = false;
        private Core.Network.Friends.Friend dummyFriend;
        private System.Collections.Generic.List<Core.Network.Friends.Friend> cachedFriends;

        /// <summary>
        /// The captured row is checked against null because a destroyed Unity object compares equal
        /// to null.
        /// </summary>
        private static System.Action<Sprite> CreateAvatarSetter(View.FriendsListItem item)
        {
            return (s) =>
            {
                if (item != null)
                    item.FriendAvatar = s;
            };
        }


    }

}
