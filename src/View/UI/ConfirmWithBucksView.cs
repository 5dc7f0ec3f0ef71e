/*
 * Opens a pay-with-bucks offer listing what is missing. Each public On... method turns its input
 * into icon and "x<count>" lines. Open clears the three callbacks, fills the header, the rows and
 * the price, then shows the window, so callers must set OnConfirm, OnOpenShop or OnCancel after
 * the On... call. Every button goes through Close, which clears all callbacks and hides the window
 * before invoking the single callback it was handed.
 */
using System;
using System.Collections.Generic;
using Core.Assets;
using Data;
using Data.PlayerProfile;
using Logic.Facades;
using UnityEngine;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Offer to pay bucks for what is missing (sportsmen, resources or workout exercises): the
    /// missing things, their price in bucks, a pay button ("btnConfirm"), a button to the shop
    /// instead ("btnOpenShop") and a close button. Each On... method forgets the previous
    /// callbacks; the window closes before a callback runs.
    /// </summary>
    public class ConfirmWithBucksView : UIBaseView
    {
        [HideInInspector] public Action OnOpenShop;
        [HideInInspector] public Action OnConfirm;
        [HideInInspector] public Action OnCancel;

        /// <summary>
        /// Created lazily on the "needList" part with no prefab, so each row is a bare object with
        /// LaneQuestRewardItem added.
        /// </summary>
        private UIViewSubList<LaneQuestRewardItem> _needList;

        private UIViewSubList<LaneQuestRewardItem> needList
        {
            get
            {
                if (_needList == null)
                    _needList = UIViewSubListFactory<UIViewSubList<LaneQuestRewardItem>, LaneQuestRewardItem>.CreateUiList(genericView.GetTransform("needList"), (GameObject)null);
                return _needList;
            }
        }

        private void Awake()
        {
            // Each lambda reads its callback field at click time, so callbacks set after Awake
            // still run; Close receives that value before it clears the fields.
            genericView.SetButtonCallback("btnConfirm", () => Close(OnConfirm, false));
            genericView.SetButtonCallback("btnOpenShop", () => Close(OnOpenShop, false));
            // Only the close button counts as a user close, so only it also raises
            // OnClosedByUserClick_Callback.
            genericView.SetButtonCallback("btnClose", () => Close(OnCancel, true));
        }

        public void OnNeedSportsmen(SportsmanCostUnit[] sportsmen, int bucksPrice)
        {
            var lines = new List<SportQuestRewardViewData>();
            foreach (SportsmanCostUnit unit in sportsmen)
                lines.Add(Line(SportLaneQuestInfoViewData.GetSportsmanSprite(unit.sportsmanType), unit.count));
            Open(Loc.Get("needSportsmenHeader"), lines, bucksPrice);
        }

        public void OnNeedResources2(Cost cost, int bucksPrice)
        {
            var lines = new List<SportQuestRewardViewData>();
            // Coins appear only for the two coin cost types and only with a positive value. A
            // ResourcesAndCoins cost of 50 with two resources gives three lines.
            if (cost.value > 0 && (cost.type == Cost.CostType.CoinsOnly || cost.type == Cost.CostType.ResourcesAndCoins))
                lines.Add(Line(Cost.GetSpriteCoins(), cost.value));
            foreach (KeyValuePair<ResourceType, int> resource in cost.resources)
                lines.Add(Line(Cost.GetSprite(resource.Key), resource.Value));
            Open(Loc.Get("needResourcesHeader"), lines, bucksPrice);
        }

        public void OnNeedExercises(Dictionary<Exercise, int> exercises, int bucksPrice)
        {
            Sprite[] exerciseSprites = SingletonResource<GUICollections>.instance.exerciseSpritesList.array;
            var lines = new List<SportQuestRewardViewData>();
            foreach (KeyValuePair<Exercise, int> exercise in exercises)
            {
                // A null exercise, or an icon index outside the sprite array, gives a row with no
                // icon instead of an exception.
                int icon = exercise.Key != null ? exercise.Key.icon : -1;
                lines.Add(Line(icon >= 0 && icon < exerciseSprites.Length ? exerciseSprites[icon] : null, exercise.Value));
            }
            Open(Loc.Get("needExercisesHeader"), lines, bucksPrice);
        }

        private static SportQuestRewardViewData Line(Sprite icon, int count)
        {
            // A count of 3 reads "x3".
            return new SportQuestRewardViewData { icon = icon, countTxt = "x" + count };
        }

        private void Open(string header, List<SportQuestRewardViewData> lines, int bucksPrice)
        {
            OnOpenShop = null;
            OnConfirm = null;
            OnCancel = null;

            genericView.SetText("header", header);
            needList.UpdateItemsCount(lines.Count);
            // needList[i] indexes items, which UpdateItemsCount has just sized to lines.Count.
            for (int i = 0; i < lines.Count; i++)
                needList[i].SetReward(lines[i]);
            genericView.GetComponent<UIGenericView>("btnConfirm").SetText("price", bucksPrice.ToString());
            Show();
        }

        private void Close(Action callback, bool byUser)
        {
            // Cleared before hiding, so hide handlers see no pending callbacks. A callback that
            // reopens the window through an On... method can then set new callbacks without them
            // being wiped.
            OnOpenShop = null;
            OnConfirm = null;
            OnCancel = null;
            if (byUser)
                HideByUserClick();
            else
                Hide();
            if (callback != null)
                callback();
        }
    }
}
