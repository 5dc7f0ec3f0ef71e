using Core.Analytics;
using Data;
using Data.Person;
using Data.Room;
using UnityEngine;

namespace Logic.Facades
{
    /// <summary>
    /// The sport agency: once the sport club is open, sportsmen are bought here for bucks and
    /// sold back for coins.
    /// </summary>
    [AddComponentMenu("Kingdom/Logic/Facades/Logic Sport Agency")]
    [DisallowMultipleComponent]
    public class LogicSportAgency : BaseLogicFacade
    {
        /// <summary>
        /// Usable once the sport club room is open; until then the level that opens it is given.
        /// </summary>
        public CanUseFeatureResult canUseMyFeature
        {
            get
            {
                string sportClub = gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub);
                if (gameCore.roomManager.GetRoomExpandStage(sportClub) > 0)
                    return new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse, playerProfile.level);
                return new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedGym, gameCore.roomManager.GetNextExpandUnlockLevel(sportClub));
            }
        }

        public Cost GetBuyCost(SportsmanType sportsmanType)
        {
            return LogicSportsmen.GetSportsmanCost(sportsmanType);
        }

        /// <summary>
        /// Coins paid for one sportsman of the type (the table's coins value).
        /// </summary>
        public int GetSellPrice(SportsmanType sportsmanType)
        {
            SportsmanData data;
            return DataTables.instance.sportsmen.TryGetValue(sportsmanType, out data) ? data.coins : 0;
        }

        /// <summary>
        /// Buys one sportsman when the agency is usable and the bench has room; false when refused
        /// or the money is short.
        /// </summary>
        public bool Buy(SportsmanType sportsmanType)
        {
            if (!canUseMyFeature.canUse || !sportsmen.CanAdd())
                return false;

            var info = new Analytics.MoneyInfo("SportAgency", sportsmanType.ToString());
            if (!playerProfile.SpendMoney(GetBuyCost(sportsmanType), info, false))
                return false;

            PersonAppearance.Gender gender = Random.value < 0.5f ? PersonAppearance.Gender.Male : PersonAppearance.Gender.Female;
            sportsmen.CreateSportsman(sportsmanType, gender, info);
            AddRankProgress(RankAchievementType.BuySportsmen, 1);
            return true;
        }

        /// <summary>
        /// Sells up to count free sportsmen of the type; returns how many were sold.
        /// </summary>
        public int Sell(SportsmanType sportsmanType, int count)
        {
            if (!canUseMyFeature.canUse || count <= 0)
                return 0;

            var info = new Analytics.MoneyInfo("SportAgency", sportsmanType.ToString());
            int sold = sportsmen.RemoveSportsmen(sportsmanType, count, info);
            int coins = sold * GetSellPrice(sportsmanType);
            if (coins > 0)
                playerProfile.AddCoins(coins, info, true);
            if (sold > 0)
                AddRankProgress(RankAchievementType.SellSportsmen, sold);
            return sold;
        }

        void AddRankProgress(RankAchievementType type, int steps)
        {
            LogicRankAchievements rankAchievements = GetComponent<LogicRankAchievements>();
            if (rankAchievements != null)
                rankAchievements.AddProgress(type, steps);
        }
    }
}
