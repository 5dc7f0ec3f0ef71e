/*
 * Shows the visitor quest list and keeps its rows in step with character and equipment selection.
 * UpdateView builds one row per quest: a quest with a timer shows its countdown and skip price,
 * and any other quest shows visitor name, objectives and estimated rewards, with idx set to the
 * visitor id. UpdateStyleAndCapacity then writes the quest count against style capacity and, from
 * the first expand level on, appends one extra row with idx -1. Selection events refresh matching
 * rows while the window is visible, and a row click either opens the style window or raises
 * SelectVisitorById.
 */
using System;
using Core;
using Data;
using Logic;
using Logic.Quests;
using Presentation.Base;
using View;
using View.UI;
using View.UI.Base;
using UnityEngine;

namespace Presentation.Quests {
    public class PresentationQuestsVisitor : BasePresentationNested<VisitorQuestsManager>
	{
		public event Action<int> SelectVisitorById;

		View.UI.VisitorQuestsView view;
		public PresentationQuestsVisitor(VisitorQuestsManager logic, BasePresentationFacade parentFacade) : base(logic, parentFacade) 
		{
			view = gui.visitorQuests;
			view.OnUpdateContentOnShow_Callback = UpdateView;
			view.OnItemSelected_Callback = OnItemSelected;
			view.OnLiveUpdate_Callback = UpdateTimers;
			view.OnHide_Callback = OnHide;

			parentFacade.characterInteractionProvider.onCharacterSelected += OnCharacterSelected;
			parentFacade.characterInteractionProvider.onCharacterDeselected += OnCharacterDeselected;
			parentFacade.equipmentInteractionProvider.onEquipmentSelected += OnEquipmentSelected;
			parentFacade.equipmentInteractionProvider.onEquipmentDeselected += OnEquipmentDeselected;
		}

		private void UpdateStyleAndCapacity()
		{
			string roomName = logic.roomManager.GetRoomNameOfType(Data.Room.RoomType.Club);

			int maxCapacity = logic.roomManager.roomCapacity.GetStyleCapacity(roomName);
			int actualCapacity = logic.ActualQuestsCount();

			// Both texts read as count over capacity; for example, 3 quests and capacity 5 give
			// "3/5".
			this.view.txtVisitorCount = actualCapacity.ToString() + "/" + maxCapacity;
            
            gui.hud.visitorQuestsCount = actualCapacity.ToString() + "/" +  maxCapacity;

            if (logic.playerProfile.level >= logic.roomManager.roomCapacity.GetFirstExpandLevel(roomName))
            {
                // UpdateView has just sized the list to the quest count, so this adds exactly one
                // row after the quests.
                view.UpdateItemsCount(view.items.Count + 1);

                VisitorQuestsViewItem item = view.items[view.items.Count - 1];

                var totalPoints = logic.roomManager.roomCapacity.GetTotalStylePoints(roomName);

                item.SetNextVisitorMode(logic.roomManager.roomCapacity.GetStyleLevelForNextVisitor(totalPoints, roomName));
                item.idx = -1;
            }
        }

		void OnHide()
		{
			view.SetSelectedItem (null, false);
		}

		public void UpdateView()
		{
			var quests = logic.quests;

			view.UpdateItemsCount (quests.Count);

			for (int i = 0; i < quests.Count; ++i)
			{
				VisitorQuestLogic quest = quests [i];
				VisitorQuestsViewItem item = view.items [i];

				if (quest.timer != null)
				{
					item.SetTimerMode();
					item.time = quest.refreshTime;
					item.skipPrice = quest.PriceToSkip().value;

					// SetTimerMode has dropped the row's earlier handler, so each refresh leaves one.
					item.skipHandler += quest.OnTrySkipQuest;
				}
				else
				{
					// Selection is set before UpdateNormalModeItem, which reads it to decide
					// whether the selected equipment feeds the reward estimate.
					item.selected = this.parent.characterInteractionProvider.selectedCharacterId == quest.visitorId;

					this.UpdateNormalModeItem(quest, item);
					item.visitorName = quest.visitorName;
					item.idx = quest.visitorId;
				}
			}

			UpdateStyleAndCapacity();
		}

		public void UpdateTimers()
		{
			for (int i = 0; i < logic.quests.Count; ++i) 
			{
				VisitorQuestLogic quest = logic.quests [i];
				// Rows are read by quest index, matching the order UpdateView used, and only timer
				// rows are refreshed.
				VisitorQuestsViewItem item = view.items [i];
				if (quest.timer != null) 
				{
					item.time = quest.refreshTime;
					item.skipPrice = quest.PriceToSkip().value;

				}
			}
		}

		public void OnSelectVisitor(int visitorId)
		{
			// Hidden windows ignore the call; otherwise a row is marked selected only where its
			// idx equals the visitor id.
			if (!view.isVisible)
				return;
			
			int questCount = view.items.Count;
			for (int i = 0; i < questCount; ++i) 
			{
				VisitorQuestsViewItem item = view.items [i];
				item.selected = visitorId == item.idx;
			}
		}

		void OnCharacterSelected(int personId, Data.Person.Info.IPersonInfo personInfo)
		{
			PersonSelectionChanged(personId, true);
		}

		void OnCharacterDeselected(int personId)
		{
			PersonSelectionChanged(personId, false);
		}

		void OnEquipmentSelected(int equipmentId, Data.Estate.Info.IEquipmentInfo equipmentInfo)
		{
			EquipmentSelectionChanged(equipmentId);
		}

		void OnEquipmentDeselected(int equipmentId)
		{
			EquipmentSelectionChanged(equipmentId);
		}

		void OnItemSelected(VisitorQuestsViewItem item)
		{
			if (item != null)
			{
                string roomName = logic.roomManager.GetRoomNameOfType(Data.Room.RoomType.Club);

				// The -1 row opens the style window only at or above the first expand level; any
				// other row passes its idx to SelectVisitorById listeners.
				if (this.logic.playerProfile.level >= this.logic.roomManager.roomCapacity.GetFirstExpandLevel(roomName)
					&& item.idx == -1)
				{
					gui.styleWindow.Show();
				}
				else
				{
					if (SelectVisitorById != null) SelectVisitorById(item.idx);
				}
			}
		}

		private void UpdateNormalModeItem(VisitorQuestLogic quest, VisitorQuestsViewItem viewItem)
		{
			Data.Estate.Info.IEquipmentInfo selectedEquipmentInfo = null;
			// Equipment info is passed only when equipment is selected and this row is selected;
			// otherwise the estimate gets null.
			if(parent.equipmentInteractionProvider.selectedEquipmentId != Data.Estate.EquipmentData.InvalidId &&
			   viewItem.selected)
			{
				var equipmentActor = parent.equipmentInteractionProvider.GetEquipmentActor(parent.equipmentInteractionProvider.selectedEquipmentId);
				if(equipmentActor != null) selectedEquipmentInfo = equipmentActor.equipmentInfo;
			}

			viewItem.SetNormalMode(quest.objectivesCount, quest.objectivesCompleted, quest.CalculateEstimatedRewards(selectedEquipmentInfo));
		}

		private void PersonSelectionChanged(int personId, bool selected)
		{
			if (!view.isVisible)
				return;
			
			foreach (var viewItem in view.items) 
			{
				// Only the first quest row for the person is updated, and then the loop stops.
				if (viewItem.itemType == VisitorQuestsViewItem.VisitorQuestsViewItemType.Quest && viewItem.idx == personId) 
				{
					viewItem.selected = selected;
					VisitorQuestLogic quest = logic.GetVisitorQuest(personId);
					if (quest != null) 
					{
						UpdateNormalModeItem (quest, viewItem);
					}
					break;
				}
			}		
		}

		private void EquipmentSelectionChanged(int equipmentId)
		{
			// Selecting and deselecting equipment both recompute the selected character's row;
			// nothing happens without a selected character.
			if (!view.isVisible || parent.characterInteractionProvider.selectedCharacterId == Data.Person.PersonData.InvalidId)
				return;

			foreach (var viewItem in view.items) 
			{
				if (viewItem.itemType == VisitorQuestsViewItem.VisitorQuestsViewItemType.Quest && 
					viewItem.idx == parent.characterInteractionProvider.selectedCharacterId) 
				{
					VisitorQuestLogic quest = logic.GetVisitorQuest(viewItem.idx);
					if (quest != null) 
					{
						UpdateNormalModeItem (quest, viewItem);
					}
				}
			}	
		}
	}
}
