/*
 * Shows the daily bonus window and its HUD button. On each show, UpdateView refreshes logic data
 * and copies every day's item into the view. Clicking an item buys it if paid or unlocks it if
 * closed, then redraws.
 */
using Logic;
using Presentation.Base;
using UnityEngine;
using View.UI;
using View.UI.Base;

namespace Presentation.Quests  
{ 
	public class PresentationDailyBonus : BasePresentationNested<DailyBonusLogic>  
    {
		DailyBonusView view;

		public PresentationDailyBonus(DailyBonusLogic logic, BasePresentationFacade parentFacade) : base(logic, parentFacade)
		{
			view = gui.dailyBonus;
			view.OnUpdateContentOnShow_Callback = UpdateView;
			view.OnClosedByUserClick_Callback = logic.OnCloseByUserClick;
			
			// The HUD button's enabled state is decided by IconVisible.
			gui.hud.btnDailyBonus.CanEnabled_Callback = IconVisible;
		}

		// data update

		public void UpdateView()
		{
			if(!logic.IsAvailableByLevel())
			{
				Debug.LogError("PresentationDailyBonus : not available for this level");
				gui.hud.UpdateHUD();
				return;
			}

			logic.UpdateData(false);

			// The close button shows only when the first item has an unlock price above 0.
			view.btnCloseOn = logic.items[0].unlockPrice.value > 0;
			view.UpdateItemsCount(logic.items.Length);             
			view.currentDay = logic.currentDay;
			view.mandatoryReward = logic.mandatoryReward;

			for (int i = 0; i < logic.items.Length; ++i)
			{
				var logicItem = logic.items[i];
				var viewItem = view.items[i];
				viewItem.idx = i;
				viewItem.sprite = logicItem.sprite;			
				viewItem.closed = logicItem.closed;
				viewItem.unlockPrice = logicItem.unlockPrice;
				viewItem.paid = logicItem.paid;
				viewItem.count = logicItem.count;
				viewItem.OnClickCallback = OnItemClick;
			}
		}

		public void UpdateHUD()
		{
			gui.hud.btnDailyBonus.turnOn = true;
		}

		// UI events

		public void OnItemClick(UIBaseViewListItem viewItem)
		{
			var item = logic.items[viewItem.idx];
			// Paid takes precedence over closed, and an item that is neither only triggers a
			// redraw.
			if( item.paid )
			{
				logic.Buy (viewItem.idx);
			}
			else if( item.closed )
			{
				logic.Unlock (viewItem.idx);
			}

			UpdateView ();
		}	

		bool IconVisible()
		{
			if (parent.clubInteractionProvider.activeRoom == null)
				return false;

			// Available only while the active room is the club itself.
			return parent.clubInteractionProvider.activeRoom.roomConductor.roomSetupDataInfo.roomType == Data.Room.RoomType.Club &&  logic.IsAvailable();
		}
    }
}
