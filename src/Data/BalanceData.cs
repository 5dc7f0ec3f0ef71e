using System;
using System.Collections.Generic;
using Data.PlayerProfile;

namespace Data
{
    /// <summary>
    /// The balance settings read from the balance JSON file, one nested object per section.
    /// </summary>
    public class BalanceData
    {
        public AdvertisementBalance Advertisement = new AdvertisementBalance();
        public ConstantsBalance Constants = new ConstantsBalance();
        public QuestsBalance Quests = new QuestsBalance();
        public SocialBalance Social = new SocialBalance();
        public StorageBalance Storage = new StorageBalance();

        /// <summary>
        /// Rewarded video: from which level ads are offered (and on the club TV), and how many
        /// views a period allows, before and from limit2Level on.
        /// </summary>
        public class AdvertisementBalance
        {
            public int startLevel;
            public int enableOnTVLevel;
            public int limit2Level;
            public int viewsForPeriod;
            public int viewsForPeriod_WithInApps;
            public int limit2ViewsForPeriod;
            public int limit2ViewsForPeriod_WithInApps;
            public TimeSpan limit2Period;
        }

        public class ConstantsBalance
        {
            public int showRateUsLevel;
        }

        public class QuestsBalance
        {
            public VisitorQuestsBalance VisitorQuests = new VisitorQuestsBalance();

            public class VisitorQuestsBalance
            {
                /// <summary>
                /// Equipment whose level requirement is at or below this counts as simple.
                /// </summary>
                public int simpleEquipmentLevelThreshold;
            }
        }

        public class SocialBalance
        {
            public int facebookConnectReward;
        }

        public class StorageBalance
        {
            /// <summary>
            /// Every resource the storage may hold; one missing here cannot be stored.
            /// </summary>
            public Dictionary<ResourceType, ResourceBalance> Resources = new Dictionary<ResourceType, ResourceBalance>();

            public class ResourceBalance
            {
                public bool disabled;
                public bool hidden;
                public bool availableAsSportLaneQuestReward;
                /// <summary>
                /// Storage space one unit takes.
                /// </summary>
                public int capacityCost;
                /// <summary>
                /// The analytics currency name for this resource.
                /// </summary>
                public string category;
            }
        }
    }
}
