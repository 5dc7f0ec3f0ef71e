/*
 * Fills a list of quest objective rows from quest info view data, with overloads for time quests
 * and lane quests. The list first resizes itself to objectivesCount, then passes each index to its
 * item, which reads the icon and count text of that objective. New items get a random alias when
 * created.
 */
using System.Linq;

using View.UI.Base;

using Logic.Facades;

using Data;

public class LaneQuestObjectiveItem : UIBaseViewListItem
{
	/// <summary>
	/// For time quests the count hides once the quest is claimed, which is when the completed icon
	/// shows.
	/// </summary>
	public void SetObjective(BaseSportQuestInfoViewData<SportTimeQuestData, Logic.Facades.SportObjectiveLogic<Data.SportObjectiveData>, Data.SportObjectiveData> viewData, int objectiveIndex)
	{
		this.genericView.SetActive("completedIcon", viewData.isQuestClaimed);
		this.genericView.SetSprite("objectiveIcon", viewData.objectives[objectiveIndex].icon);
		this.genericView.SetText("objectiveCount", viewData.objectives[objectiveIndex].countText);
		this.genericView.SetActive("objectiveCount", !viewData.isQuestClaimed);
	}

	/// <summary>
	/// For lane quests the count's visibility comes from isObjectivesCountShowing, independent of
	/// the claimed flag.
	/// </summary>
	public void SetObjective(BaseSportQuestInfoViewData<SportLaneQuestData, Logic.Facades.SportObjectiveLogic<SportObjectiveData>, SportObjectiveData> viewData, int objectiveIndex)
	{
		this.genericView.SetActive("completedIcon", viewData.isQuestClaimed);
		this.genericView.SetSprite("objectiveIcon", viewData.objectives[objectiveIndex].icon);
		this.genericView.SetText("objectiveCount", viewData.objectives[objectiveIndex].countText);
		this.genericView.SetActive("objectiveCount", viewData.isObjectivesCountShowing);
	}
}

class LaneQuestObjectivesList : UIViewSubList<LaneQuestObjectiveItem>
{
	public void SetObjectives(BaseSportQuestInfoViewData<SportTimeQuestData, Logic.Facades.SportObjectiveLogic<SportObjectiveData>, SportObjectiveData> viewData)
	{
		// Resizing first makes sure every index the loop reads has an item; objectivesCount must
		// not exceed the objectives collection.
		this.UpdateItemsCount(viewData.objectivesCount);

		for (var i = 0; i < viewData.objectivesCount; i++)
		{
			this[i].SetObjective(viewData, i);
		}
	}

	public void SetObjectives(BaseSportQuestInfoViewData<SportLaneQuestData, Logic.Facades.SportObjectiveLogic<SportObjectiveData>, SportObjectiveData> viewData)
	{
		this.UpdateItemsCount(viewData.objectivesCount);

		for (var i = 0; i < viewData.objectivesCount; i++)
		{
			this[i].SetObjective(viewData, i);
		}
	}

	protected override LaneQuestObjectiveItem CreateNewItem()
	{
		var item = base.CreateNewItem();

		// The alias is 30 characters, each the first digit of a random integer from 0 to 99998.
		item.GetComponent<View.UI.Base.UIGenericView>().alias = new string(System.Linq.Enumerable.Repeat(0, 30).Select(i => UnityEngine.Random.Range(0, 99999).ToString()[0]).ToArray());

		return item;
	}
}
