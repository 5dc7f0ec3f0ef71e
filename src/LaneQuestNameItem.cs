/*
 * Shows one quest name entry whose look is set by two independent states. The panel state picks
 * one of three backgrounds and whether the name shows, and the quest state picks one of three
 * icons. Setting either property reapplies both, so the two setters can be called in any order.
 */
using UnityEngine;
using UnityEngine.UI;
using View.UI.Base;

public class LaneQuestNameItem : UIBaseViewListItem
{
	public enum PanelState
	{
		Inactive,
		Active,
		Selected
	}

	public enum QuestState
	{
		New,
		Completed,
		Claimed
	}

	PanelState panelState_ = PanelState.Inactive;
	public PanelState panelState
	{
		get { return this.panelState_; }
		set
		{
			this.panelState_ = value;
			this.UpdatePanelState();
			this.UpdateQuestState();
		}
	}

	QuestState questState_ = QuestState.New;
	public QuestState questState
	{
		get { return this.questState_; }
		set
		{
			this.questState_ = value;
			this.UpdatePanelState();
			this.UpdateQuestState();
		}
	}

	public Color questNameColor { set
	{
		this.genericView.GetComponent<Text>("questName").color = value;
	} }

	public string questName { set { this.genericView.SetText("questName", value); } }

	private void UpdatePanelState()
	{
		this.genericView.SetActive("inactiveBack", this.panelState_ == PanelState.Inactive);
		this.genericView.SetActive("normalBack", this.panelState_ == PanelState.Active);
		this.genericView.SetActive("selectedBack", this.panelState_ == PanelState.Selected);

		// Inactive hides the name and, in UpdateQuestState, every icon. For example, Selected with
		// Completed shows selectedBack, the name and completedIcon only.
		this.genericView.SetActive("questName", this.panelState_ != PanelState.Inactive);
	}

	private void UpdateQuestState()
	{
		this.genericView.SetActive("newIcon", this.panelState_ != PanelState.Inactive && this.questState_ == QuestState.New);
		this.genericView.SetActive("completedIcon", this.panelState_ != PanelState.Inactive && this.questState_ == QuestState.Completed);
		this.genericView.SetActive("claimedIcon", this.panelState_ != PanelState.Inactive && this.questState_ == QuestState.Claimed);
	}
}
