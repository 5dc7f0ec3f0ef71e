/*
 * Fills one reward slot with an icon and count text, taken either from quest info view data at a
 * given index or from a single reward entry. Every overload sets the same three elements and
 * always hides the completed icon.
 */
using View.UI.Base;

using Logic.Facades;
using Data;

public class LaneQuestRewardItem : UIBaseViewListItem
{
	/// <summary>
	/// rewardIndex must lie within the rewards collection.
	/// </summary>
	public void SetReward(BaseSportQuestInfoViewData<SportTimeQuestData, Logic.Facades.SportObjectiveLogic<SportObjectiveData>, SportObjectiveData> viewData, int rewardIndex)
	{
		this.genericView.SetSprite("rewardIcon", viewData.rewards[rewardIndex].icon);
		this.genericView.SetText("rewardCount", viewData.rewards[rewardIndex].countTxt);
		this.genericView.SetActive("completedIcon", false);
	}

	public void SetReward(BaseSportQuestInfoViewData<SportLaneQuestData, Logic.Facades.SportObjectiveLogic<SportObjectiveData>, SportObjectiveData> viewData, int rewardIndex)
	{
		this.genericView.SetSprite("rewardIcon", viewData.rewards[rewardIndex].icon);
		this.genericView.SetText("rewardCount", viewData.rewards[rewardIndex].countTxt);
		this.genericView.SetActive("completedIcon", false);
	}

	public void SetReward(SportQuestRewardViewData viewData)
	{
		this.genericView.SetSprite("rewardIcon", viewData.icon);
		this.genericView.SetText("rewardCount", viewData.countTxt);
		this.genericView.SetActive("completedIcon", false);
	}
}
