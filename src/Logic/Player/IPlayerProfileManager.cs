/*
 * Lets logic code such as the sport time quest read the level and balances and spend or grant
 * coins, bucks, experience, fit points and resources. Each MoneyInfo passed in is what spending
 * and earning are reported under.
 */
using Data;
using MoneyInfo = Core.Analytics.Analytics.MoneyInfo;

namespace Logic.Player
{
    /// <summary>
    /// The player's wallet, experience and storage as the logic side uses them.
    /// </summary>
    public interface IPlayerProfileManager
    {
        int level { get; }
        int coins { get; }
        int fitBucks { get; }
        int experience { get; }
        int fitPoints { get; }
        bool wasFBConnected { get; set; }
        LogicStorage storage { get; }
        global::Core.Advertisement.AdvertisementsData adverticementsData { get; }

        /// <summary>
        /// False when the cost cannot be paid. In PlayerProfileManager, spendBucksIfNecessary lets
        /// bucks cover missing coins or resources.
        /// </summary>
        bool SpendMoney(Cost cost, MoneyInfo info, bool spendBucksIfNecessary = true);

        void AddCoins(int count, MoneyInfo info, bool useFx = true, bool scheduleSave = true);
        void AddFitBucks(int count, MoneyInfo info, bool useFx = true, bool scheduleSave = true);
        void AddExperience(int count, bool useFx = true);
        void AddFitPoints(int count);
        bool AddResource(Data.PlayerProfile.ResourceType resource, int count, MoneyInfo info, bool force = false);
        void AddReward(Cost reward, MoneyInfo info, bool useFx = true, bool scheduleSave = true);
    }
}
