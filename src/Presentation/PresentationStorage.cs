/*
 * Presents the storage room: the storage window listing held resources, a delete mode that spends
 * one unit per click, the capacity upgrade window, and an overhead icon over the room. The
 * constructor wires view callbacks and logic events and places the icon at the room's attachment
 * point. Start and Destroy add and remove show, hide and city-click handlers. The birth and
 * type-change events are subscribed only while the window is shown. UpdateView keeps row order
 * stable in tmpItems for as long as the window stays open.
 */
using System;
using System.Collections.Generic;
using Core.Analytics;
using Core.EventSystem;
using Logic.Characters;
using Logic.Player;
using UnityEngine;
using UnityEngine.UI;
using Data;
using Data.Person;
using Data.PlayerProfile;
using Data.Room;
using Presentation.Base;
using Presentation.Facades;
using Core.Assets;
using View;
using View.UI;
using View.UI.Base;

namespace Presentation
{
    public class PresentationStorage : BasePresentationNested<LogicStorage> 
	{
		/// <summary>
		/// Shows per-row delete buttons. It is reset when the window hides.
		/// </summary>
		private bool deleteMode = false;

		private View.UI.OverheadUI.Components.SingleActionIcon.Holder overheadIcon;
		public static readonly string storageRoomTag = "StorageRoom";
		private static readonly string iconAttachmentObjectName = "icon_attachment";
		private StorageRoomView storageRoomView;
		private StorageView view;

		public PresentationStorage (LogicStorage logic, BasePresentationFacade parentFacade, ref View.UI.OverheadUI.Components.SingleActionIcon.Holder overheadIcon) : base (logic, parentFacade)
		{
			view = gui.storage;
			view.OnUpdateContentOnShow_Callback = UpdateView;
			view.OnHide_Callback = OnHide;
			view.onTabSwitchedCallback = OnTabSwitched;
			view.genericView.SetToggleCallback("delete", SwitchDeleteMode);
		    view.genericView.SetButtonCallback("upgrade", ShowUpgradeStorageWindow);

			logic.onStorageUpdated += OnStorageUpdated;
		    logic.onLevelUp += OnLevelUp;

			this.overheadIcon = overheadIcon;
			// Without an object tagged StorageRoom, storageRoomView stays null, no icon is set up,
			// and OnStorageUpdated skips the room view.
			var storageGO = GameObject.FindGameObjectWithTag (storageRoomTag );
            if(storageGO != null)
            {
				storageRoomView = storageGO.GetComponent<StorageRoomView> ();

				if(overheadIcon != null)
				{
					var gameObject = GameObject.FindGameObjectWithTag (storageRoomTag );
					if(gameObject != null)
					{
						var iconAttach = gameObject.transform.FindChild (iconAttachmentObjectName );
						if(iconAttach != null)
						{
							overheadIcon.Instantiate(null, true);
							overheadIcon.instance.onClick.AddListener(OnOverheadUIClick);
							// The icon is pinned to the attachment child's position at
							// construction time.
							overheadIcon.icon.worldPositionProvider = new View.UI.OverheadUI.FixedWorldPositionProvider (iconAttach.position, true) ;
							overheadIcon.icon.owner = this.gui;
							overheadIcon.icon.overheadType = View.UI.OverheadUI.OverheadTypes.Storage;
							var data = new View.UI.OverheadUI.Data.OverheadUIDataBuildings();
							data.state = View.UI.OverheadUI.Data.OverheadUIDataBuildings.State.RoomStorage;
							data.ApplyData(overheadIcon.instance);
						}
					}
				}
				else
				{
					Debug.LogWarningFormat ("{0}: Missing Overhead UI Icon prefab.", this.GetType ().Name);
				}
            }
		}
		public void Start()
		{
			UpdateOverheadUI ();
			// Handlers added here must be removed with Destroy. Start only adds them, so calling
			// it twice without Destroy adds them twice.
			view.OnShow_Callback += OnShowCallback;
			view.OnHide_Callback += OnHideCallback;
			view.onShowByCityClick += OnShowByCityClick;
		}
		public void Destroy()
		{
			view.OnShow_Callback -= OnShowCallback;
			view.OnHide_Callback -= OnHideCallback;
			view.onShowByCityClick -= OnShowByCityClick;
		}

		void OnShowByCityClick()
		{
			if(!logic.isAnyTutorialRunning)
				view.Show ();
		}

		void OnShowCallback()
		{
			// These static events refresh the list only while the window is visible.
			// OnHideCallback removes them.
			StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event += SportsmanTypeChangedEventOnEvent;
			StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event += CharacterBirthEventOnEvent;
		}

		void OnHideCallback()
		{
			StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event -= SportsmanTypeChangedEventOnEvent;
			StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event -= CharacterBirthEventOnEvent;
		}

		private void CharacterBirthEventOnEvent(Person person, bool restored, CharacterDestination arg3)
		{
			// Restored characters are skipped, so only new sportsmen trigger a refresh.
			if (person is PersonSportsman && !restored)
				UpdateView();
		}

		private void SportsmanTypeChangedEventOnEvent(PersonSportsman personSportsman, SportsmanType sportsmanType)
		{
			UpdateView();
		}
			
		public void ShowUpgradeStorageWindow()
		{
		    // Upgrade availability is read from the player profile's storage, not from
		    // logic.canUpgrade, which is what UpdateView uses to show the button.
		    if (!parent.playerProfileInteractionProvider.storage.canUpgrade )
		    {
		        Debug.LogError ("PresentationStorage : upgrade not available");
		        return;
		    }

			var view = Helpers.PresentationBuyHelper.BuyWithResources(gui, parent.playerProfileInteractionProvider, logic.capacityUpgradeCost, logic.BuyNextUpgrade);
            view.header = Loc.Get("storageExpandHeader");
            var sv =  view.IsolateHeader ("expandStorage");
		    sv.SetText("from", logic.capacity.ToString());
            sv. SetText("to",  logic.capacityNext.ToString());
            // For example, a capacity of 100 with a next capacity of 150 shows "+50".
            sv.SetText ("diff", "+" + (logic.capacityNext - logic.capacity).ToString());
            sv.SetText("description", Loc.Get("storageExpandIncreaseCap"));
		    view.actionButtonPrefixText = Loc.Get ("idUpgrade");

		    var camControl = Camera.main.GetComponent<View.CameraHelpers.CameraController>();
		    camControl.AutoMoveTo (-3.6f, 0.2f, null);
		}
			

		/// <summary>
		/// Row order kept while the window is open. Set to null on hide and on delete-mode switches
		/// so the next UpdateView starts from logic.allItems.
		/// </summary>
		private List<Data.PlayerProfile.StorageItemInfo> tmpItems;

		public void OnStorageUpdated(int countTotal, int capacity, float capacityRatio, bool haveNew)
		{
			// Fills the room's visual to the capacity ratio when a room view was found.
			if (storageRoomView != null)
				storageRoomView.OnStorageUpdated(capacityRatio);

			gui.hud.SetStorageNewItems(haveNew);
		}

		public void OnStorageUpgraded(int from, int to)
		{
			gui.confirmWnd.OnCustom(Data.Loc.Get("storageUpgradedHeader"), Data.Loc.Get("storageUpgradedMessage", from, to), null, false, null);
		}

        public void OnLevelUp(int level)
        {
            UpdateOverheadUI();
        }

		// UI events
		void OnTabSwitched (int tabindex)
		{
			UpdateView();
		}

		void OnHide ()
		{
			deleteMode = false;
			// Dropping the stored order makes the next opening list items in logic's order again.
			tmpItems = null;
		}


		// data update
		void UpdateView()
		{
			var items = logic.allItems;
			if (tmpItems == null) {
				tmpItems = items;
			} else {
				// Kinds that came in while the window is open get their rows after the others.
				tmpItems.AddRange(items.FindAll(x => !tmpItems.Exists(t => t.id == x.id)));
				// Removes entries whose count is 0, one per pass, restarting the scan after each
				// removal because a foreach cannot continue over a modified list. For example,
				// [A,B,C] against [A,C,D] with B spent becomes [A,B,C,D] and then [A,C,D].
				while( tmpItems.Count != items.Count )
				{
					foreach(var search in tmpItems)
					{
						if( logic.GetResourcesCount (search.id) == 0)
						{
							tmpItems.Remove(search);
							break; // start search again some has been removed
						}
					}
				}

			}
			items = tmpItems;
		
			view.UpdateItemsCount(items.Count);

			// Clears the hint callbacks before the loop below adds hint listeners for each row
			// again.
			view.ClearHintCallbacks ();

			var viewItems = view.items;
			view.capacityRatioStr = logic.capacityRatioStr;
			view.capacityRatio = logic.capacityRatio;

		    view.genericView.SetActive("upgrade", logic.canUpgrade);
            view.genericView.SetToggleOn("delete", deleteMode);


		    TooltipPresenter tooltip = parent.gameObject.GetComponent<TooltipPresenter> ();

			for (int i = 0; i < items.Count; ++i)
			{						
				StorageItemInfo item = items[i];

				var viewItem = viewItems [i];
				var v = viewItem.genericView;

				viewItem.idx = i;
				v.SetSprite("icon", item.sprite);
				v.SetText("count", "x" + logic.GetResourcesCount(item.id));
				v.SetActive("delete", deleteMode);
				// The delete callback reads viewItem.idx when clicked, so it follows the row's
				// current index.
				v.SetButtonCallback ("delete", (() => DeleteItem (viewItem.idx)));
				// The tooltip looks up items by the row's index in the list built above.
				viewItem.startHint.AddListener(me => tooltip.ShowTooltipForResourceNear (items [me.idx].id, me.transform as RectTransform));
				viewItem.endHint.AddListener (me => tooltip.Hide ());
			}

			// Marks the storage as seen, and the HUD's new-items flag is cleared to match.
			logic.OnWinStorageOpen();
		    gui.hud.SetStorageNewItems(false);
		}

		void SwitchDeleteMode(bool value)
		{
			deleteMode = value;
			// Rebuilds the order from logic so the delete buttons appear on a fresh list.
			tmpItems = null;
			UpdateView ();
		}

		void DeleteItem (int idx)
		{
			// The index refers to tmpItems, the order the rows were drawn in.
			var items = tmpItems;
			if (idx >= items.Count) {
				Debug.LogError ("PresentationStorage:DeleteItem wrong idx");
				return;
			}

			StorageItemInfo item = items [idx];
			// Spends one unit with storage analytics info. The row stays until its count reaches
			// 0, and UpdateView then drops it.
			logic.SpendResource (item.id, new Core.Analytics.Analytics.MoneyInfo ("Storage", "DeleteItem"), 1, false, false);

			UpdateView ();
		}

		private void UpdateOverheadUI()
		{
			if (overheadIcon != null && overheadIcon.icon != null) {
				// Shown only while logic reports storage available. It is rechecked in Start and
				// on each level-up.
				overheadIcon.icon.visible = logic.IsAvailable ();
			}
		}

		private void OnOverheadUIClick()
		{
			view.Show ();
		}
	}
}
