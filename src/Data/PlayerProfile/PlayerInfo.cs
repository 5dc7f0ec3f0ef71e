/*
 * Defines the bundle of player profile data to persist, storage capacity structs that hold a
 * capacity and four resource amounts, and shop item info. It also lists every resource type and
 * declares a unit that pairs a sportsman type with a count.
 */
using UnityEngine;

using Data.Person;
using Data.Person.Info;
using Data.Quests;

using GameAnalyticsSDK;
using Core.Advertisement;
using Core.Network;
using Core.SocialAPI;

namespace Data.PlayerProfile
{
    public struct StorageCapacity
    {
        public int capacity;
        public int resource_1;
        public int resource_2;
        public int resource_3;
        public int resource_4;
    }

    /// <summary>
    /// Information about in-app shop item.
    /// </summary>
    public struct ResourceShopInfo
    {
        public int bucks;
    }

    public struct PlayerProfilePersistentData
    {
        public PlayerProfileData                data;
        public StorageData                      storageData;
        public AdvertisementsData               adverticementsData;
    }

    /// <summary>
    /// None is 0, so an unset ResourceType reads as None. Counting on from there, Equip_01 is 1,
    /// Expand_01 to Expand_04 are 2 to 5, Storage_01 to Storage_04 are 6 to 9, Sport_01 to Sport_09
    /// are 10 to 18, and Platinum is 19.
    /// </summary>
    public enum ResourceType
    {
        None,
        Equip_01,
        Expand_01,
        Expand_02,
        Expand_03,
        Expand_04,
        Storage_01,
        Storage_02,
        Storage_03,
        Storage_04,
        Sport_01,
        Sport_02,
        Sport_03,
        Sport_04,
        Sport_05,
        Sport_06,
        Sport_07,
        Sport_08,
        Sport_09,
        Platinum,
    }
}

namespace Data
{

    /// <summary>
    /// This struct has the same fields as StorageCapacity but is declared in the Data namespace, so
    /// the two are separate types.
    /// </summary>
    public struct SportsmenStorageCapacity
    {
        public int capacity;
        public int resource_1;
        public int resource_2;
        public int resource_3;
        public int resource_4;
    }

    public struct SportsmanCostUnit
    {
        public SportsmanType sportsmanType;
        public int count;
    }
}
