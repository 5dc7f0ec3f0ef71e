using System.Linq;
using Data;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// One box of the daily bonus: a reward drawn from one of the day's boxes, closed until
    /// opened. The first box opened is free; after that, opening a box costs its unlock price in
    /// bucks (paid is then set), a price that grows with every box opened.
    /// </summary>
    public class DailyBonusItemLogic
    {
        public bool isInited { get; private set; }
        public bool closed = true;
        public bool paid = false;
        public Cost reward;
        public Cost unlockPrice = new Cost(Cost.CostType.BucksOnly, 0);

        /// <summary>
        /// Draws the reward from a random box of the day; a day without boxes gives nothing.
        /// </summary>
        public void Generate(DailyBonusDay day)
        {
            reward = null;
            if (day != null && day.boxes.Count > 0)
            {
                DailyBonusReward drawn = day.randomBox.randomReward;
                if (drawn != null)
                    reward = drawn.reward;
            }
            if (reward == null)
                reward = new Cost();

            closed = true;
            paid = false;
            unlockPrice = new Cost(Cost.CostType.BucksOnly, 0);
            isInited = true;
        }

        /// <summary>
        /// The icon of what the box gives: its resource, else coins or bucks.
        /// </summary>
        public Sprite sprite
        {
            get
            {
                if (reward == null)
                    return null;
                if (reward.resources.Count > 0)
                    return Cost.GetSprite(reward.resources.Keys.First());
                return reward.type == Cost.CostType.BucksOnly ? Cost.GetSpriteBucks() : Cost.GetSpriteCoins();
            }
        }

        /// <summary>
        /// How much the box gives: the resource count, else the coins or bucks.
        /// </summary>
        public int count
        {
            get
            {
                if (reward == null)
                    return 0;
                if (reward.resources.Count > 0)
                    return reward.resources.Values.First();
                return reward.value;
            }
        }
    }
}
