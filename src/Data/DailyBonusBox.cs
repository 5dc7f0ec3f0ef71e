/*
 * Picks one reward from a box by weighted random choice, where each reward's dropRate is its
 * weight. A roll in [0, sum of rates) is matched against running totals, so rates 10 and 30 give
 * the second reward three times as often.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Data {
    public class DailyBonusBox {
        public List<DailyBonusReward> rewards = new List<DailyBonusReward>();

        public DailyBonusReward randomReward {
            get {
                return GetRandomReward();
            }
        }

        /// <summary>
        /// Example: rates 10 and 30 give dropSum 40; drop 25 passes 10 and stops at 40, the second
        /// reward. With no rewards or all rates zero, Random.Range(0, 0) yields 0, no running total
        /// exceeds it, and null is returned after an error log.
        /// </summary>
        private DailyBonusReward GetRandomReward() {
            int dropSum = 0;
            foreach (var reward in rewards) dropSum += reward.dropRate;

            int drop = Random.Range(0, dropSum);
            int current = 0;
            foreach (var reward in rewards) {
                current += reward.dropRate;
                if (current > drop)
                    return reward;
            }

            Debug.LogError("DailyBonusReward ACHTUNG!!!");
            return null;
        }
    }
}
