/*
 * Turns a sport quest into plain values a window can bind to. The constructor copies the claimed
 * flag and maps each objective and each reward to a sprite and a count text. The two static sprite
 * helpers do the sprite lookups and can be called on their own. Sprites come either from Resources
 * paths built from enum names or from the Cost sprite helpers.
 */
using System.Linq;
using Data;
using Data.Person;
using Data.PlayerProfile;
using UnityEngine;
using View.UI.Base;

namespace Logic.Facades
{
    /// <summary>
    /// What a sport quest window shows of a quest: one icon and count per objective (the sportsman
    /// type and its progress) and one icon and amount per reward.
    /// </summary>
    public class BaseSportQuestInfoViewData<TQuestData, TObjectiveLogic, TObjectiveData>
        where TQuestData : SportQuestData
        where TObjectiveLogic : SportObjectiveLogic<TObjectiveData>
        where TObjectiveData : SportObjectiveData
    {
        public class ObjectiveViewData
        {
            public Sprite icon;
            public string countText;
        }

        public bool isQuestClaimed;
        /// <summary>
        /// Starts as true, and the constructor never changes it.
        /// </summary>
        public bool isObjectivesCountShowing = true;
        /// <summary>
        /// The arrays start empty rather than null, so a view built from a null quest can still be
        /// iterated and objectivesCount reads 0.
        /// </summary>
        public ObjectiveViewData[] objectives = new ObjectiveViewData[0];
        public SportQuestRewardViewData[] rewards = new SportQuestRewardViewData[0];

        public int objectivesCount
        {
            get { return objectives.Length; }
        }

        /// <summary>
        /// No quest gives an empty view: no objectives and no rewards.
        /// </summary>
        public BaseSportQuestInfoViewData(SportQuest<TQuestData, TObjectiveLogic, TObjectiveData> quest, LogicSportsmen sportsmanManager)
        {
            if (quest == null)
                return;

            isQuestClaimed = quest.claimed;
            // The progress text is clamped to the goal: 7 done against a goal of 5 shows "5/5".
            objectives = quest.objectives
                .Select(o => new ObjectiveViewData
                {
                    icon = GetSportsmanSprite(o.sportsmanType),
                    countText = string.Format("{0}/{1}", Mathf.Min(o.iterationsDone, o.iterationsGoal), o.iterationsGoal)
                })
                .ToArray();
            rewards = quest.rewards
                .Select(r => new SportQuestRewardViewData { icon = GetRewardSprite(r), countTxt = r.count.ToString() })
                .ToArray();
        }

        public static Sprite GetSportsmanSprite(SportsmanType sportsmanType)
        {
            // The path ends with the enum value's name, such as "UI/Icons/Sportsmen/Sportsman_0".
            // Resources.Load gives null when no such sprite exists.
            return Resources.Load<Sprite>("UI/Icons/Sportsmen/" + sportsmanType);
        }

        public static Sprite GetRewardSprite(SportQuestReward reward)
        {
            switch (reward.rewardType)
            {
                case SportQuestRewardType.Coin:
                    return Cost.GetSpriteCoins();
                case SportQuestRewardType.Resource:
                    return Cost.GetSprite(reward.itemId);
                case SportQuestRewardType.Experience:
                    return Cost.GetSpriteExp();
                case SportQuestRewardType.Fitbucks:
                    return Cost.GetSpriteBucks();
                // Reward types with no dedicated Cost sprite fall back to an icon named after the
                // type under "UI/Icons/".
                default:
                    return Resources.Load<Sprite>("UI/Icons/" + reward.rewardType);
            }
        }
    }
}
