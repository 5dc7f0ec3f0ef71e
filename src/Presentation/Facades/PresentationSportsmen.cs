/*
 * Presents the club's sportsmen: the roster window, the agency window for buying and selling, and
 * the HUD count. Start wires view callbacks and subscribes to room and character-death events,
 * which OnDestroy removes. Repeated clicks on one roster row cycle the selection through sportsmen
 * of that type and pan the camera to each. The agency rows record their types in agencyTypes,
 * which the selection handler maps back from a row index. ExpandMembersLimit opens the buy window
 * for a larger bench and is reached both from the roster button and from the full-bench prompt.
 */
using Logic.Facades;
using UnityEngine;
using Logic.Characters;
using Core.EventSystem;
using View.CameraHelpers;
using View.UI.Base;
using View.UI;
using Data.Person;
using Data.Room;
using System.Linq;


namespace Presentation.Facades
{
	[Bridge.BindBridgeInterface(typeof(Logic.Facades.LogicSportsmen))]
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sportsmen")]
	public class PresentationSportsmen : Presentation.Base.BasePresentationFacade
	{
		Logic.Facades.LogicSportsmen logic;
		View.CameraHelpers.CameraController camControl;
		/// <summary>
		/// Together with selectionCounter, remembers which sportsman of a type was shown last.
		/// Clicking a different type restarts at zero.
		/// </summary>
		Data.Person.SportsmanType lastSelectedType = Data.Person.SportsmanType.Sportsman_0;
		int selectionCounter = 0;
		/// <summary>
		/// The sportsman type of each agency row as last shown.
		/// </summary>
		System.Collections.Generic.List<Data.Person.SportsmanType> agencyTypes;

		[Bridge.BindBridgeSubscribe]
		void Subscribe (Logic.Facades.LogicSportsmen logic)
		{
			this.logic = logic;
		}

		void Awake ()
		{
			camControl = Camera.main.GetComponent<CameraController>();
		}

		void Start ()
		{
			gui.hud.btnSportsmans.onClick.AddListener (gui.sportsmen.Show);

			var genericView = gui.sportsmen.genericView;
			genericView.SetButtonCallback ( "btnIncCapacity", ExpandMembersLimit);
			genericView.SetButtonCallback ( "btnSell", gui.sportsmenAgency.Show);

			gui.sportsmen.OnUpdateContentOnShow_Callback = UpdateView;
			gui.sportsmen.OnHide_Callback = OnHide;
			gui.sportsmen.OnItemSelected_Callback = OnItemSelected;

			gui.sportsmenAgency.OnUpdateContentOnShow_Callback = UpdateAgencyView;
			gui.sportsmenAgency.onTabSelected = UpdateAgencyView;
			gui.sportsmenAgency.OnItemSelected_Callback = OnAgencyItemSelected;

			clubInteractionProvider.onRoomDeactivatedEvent += OnRoomDeactivated;
			clubInteractionProvider.onRoomActivatedEvent += OnRoomActivated;
			// Static event shared by all characters, so OnCharDeath filters ids itself.
			StaticEvent<Logic.Characters.CharacterDeathEvent.Delegate, int>.Event+= OnCharDeath;
		}

		void OnDestroy ()
		{
			clubInteractionProvider.onRoomDeactivatedEvent -= OnRoomDeactivated;
			clubInteractionProvider.onRoomActivatedEvent -= OnRoomActivated;
			StaticEvent<Logic.Characters.CharacterDeathEvent.Delegate, int>.Event -= OnCharDeath;
		}

		void OnCharDeath (int id)
		{
			// Ignores deaths of characters that are not this club's sportsmen.
			if (!logic.IsSportsmensId (id))
				return;

			if (gui.sportsmen.isVisible)
				UpdateView ();
			if (gui.sportsmenAgency.isVisible)
				UpdateAgencyView ();

			UpdateHUD();
		}

		// data update

		public void UpdateView ()
		{
			// Roster rows come from GetSportsmenTypes(true), and OnItemSelected re-reads the same
			// list to map row indexes to types.
			var selections = logic.GetSportsmenTypes(true);
			gui.sportsmen.UpdateItemsCount(selections.Count);

			var viewItems = gui.sportsmen.items;

			int i = 0;
			foreach (var item in selections)
			{
				var viewItem = viewItems [i];
				viewItem.idx = i;
				// Training groups get grey text and a time icon. For example, a count of 3 reads
				// "x3" in grey.
				string format = item.isTraining ? "<color=#333333FF>x{0}</color>" : "x{0}";
				viewItem.text = string.Format (format, item.count);
				viewItem.sportType = item.sportsmanType;
				viewItem.showTimeIcon = item.isTraining;
				++i;
			}
			gui.sportsmen.sportsmenCount = logic.countRatio; 

			var genericView = gui.sportsmen.genericView;
			// Selling is offered only while the agency is enabled in logic.
			genericView.GetComponent<UnityEngine.UI.Button>("btnSell").interactable = logic.IsSportAgencyEnabled;
		}

		void OnHide ()
		{
		}

		void OnItemSelected (SportsmenViewItem item)
		{
			if (item != null)
			{
				var selections = logic.GetSportsmenTypes(true);
				// Guards against a row index that the re-read list no longer covers.
				if (item.idx >= 0 && item.idx < selections.Count)
				{
					var type = selections[item.idx].sportsmanType;

					if (lastSelectedType != type)
						selectionCounter = 0;

					// Logic picks the sportsman after the given counter and returns the next
					// counter. Reaching the row's count wraps it to 0, so with 3 sportsmen the
					// counter never exceeds 2.
					selectionCounter = logic.SelectNextSportsman (type, selectionCounter, item.isTraining);
					if(selectionCounter >= selections[item.idx].count)
						selectionCounter = 0;

					var char_actor = characterInteractionProvider.GetCharacterActor(logic.SelectedCharacter);
					if(char_actor != null)
					{
						// Offsets the target so the selected character lands at the HUD's right
						// focus point instead of the screen centre.
						Vector3 diff = camControl.GetWorldOffsetForNormalizedScreenPoint (gui.hud.focusPointRight025.anchorMin);
						camControl.AutoMoveTo (char_actor.position.x + diff.x, char_actor.position.z + diff.z, null);
					}

					lastSelectedType = type;
				}
			}
		}

		// agency

		/// <summary>
		/// The buy tab lists every sportsman type at its bucks price, the sell tab the free
		/// sportsmen of the club by type, with their count and the coins paid for one.
		/// </summary>
		void UpdateAgencyView ()
		{
			var view = gui.sportsmenAgency;
			var agency = logic.agency;
			// The row types are stored so OnAgencyItemSelected can turn a clicked index back into
			// a type after the list is rebuilt.
			agencyTypes = view.isBuyTab
				? Data.DataTables.instance.sportsmen.Keys.ToList()
				: logic.GetSportsmenTypes(false).Select(s => s.sportsmanType).ToList();
			var counts = logic.GetSportsmenTypes(false);
			view.UpdateItemsCount(agencyTypes.Count);

			for (int i = 0; i < agencyTypes.Count; i++)
			{
				var type = agencyTypes[i];
				var viewItem = view.items[i];
				viewItem.idx = i;
				viewItem.sportType = type;
				viewItem.isTraining = false;
				// Sums the free sportsmen of the row's type. On the buy tab, types the club lacks
				// read "x0".
				viewItem.text = string.Format ("x{0}", counts.Where(c => c.sportsmanType == type).Sum(c => c.count));
				viewItem.price = view.isBuyTab ? agency.GetBuyCost(type).value.ToString() : agency.GetSellPrice(type).ToString();
			}
			view.sportsmenCount = logic.countRatio;
		}

		/// <summary>
		/// Buys or sells one sportsman of the row's type; a full bench offers its expansion
		/// instead of buying.
		/// </summary>
		void OnAgencyItemSelected (SportsmenViewItem item)
		{
			if (item == null || agencyTypes == null || item.idx < 0 || item.idx >= agencyTypes.Count)
				return;

			var type = agencyTypes[item.idx];
			if (!gui.sportsmenAgency.isBuyTab)
			{
				logic.agency.Sell(type, 1);
			}
			else if (!logic.CanAdd())
			{
				// On the buy tab with a full bench, the prompt's confirm opens the bench expansion
				// instead. The return skips the refresh because nothing changed.
				gui.confirmWnd.OnCantAddSportsmen();
				gui.confirmWnd.OnConfirm = ExpandMembersLimit;
				return;
			}
			else
			{
				logic.agency.Buy(type);
			}
			// Refreshes the rows so counts and prices reflect the sale or purchase.
			UpdateAgencyView();
		}

		public void UpdateHUD()
		{
			gui.hud.sportsmenCount = logic.countRatio; 
		}

		public void OnRoomDeactivated (string roomName)
		{
			UpdateHUD ();
		}

		public void OnRoomActivated(string roomName)
		{
			UpdateHUD ();
		}

		// UI

		public void ExpandMembersLimit()
		{
			// Logs and returns when logic reports no further expansion.
			if (!logic.CanExpand())
			{
				Debug.LogError ("PresentationSportsmen : upgrade not available");
				return;
			}

			// The buy helper charges logic.expandCost and runs logic.BuyNextExpand. The returned
			// window is then filled with bench-specific texts.
			var view = Helpers.PresentationBuyHelper.BuyWithResources(gui, playerProfileInteractionProvider, logic.expandCost, logic.BuyNextExpand);
			view.header = Data.Loc.Get ("benchExpandHeader");
			var sv = view.IsolateHeader ("expandSportsmenLimit");
			sv. SetText ("newSize", logic.nextCapacity.ToString ());
			// Pans the camera to fixed world coordinates while the expand window is open.
			camControl.AutoMoveTo (4.6f, -3.7f, null);
			sv.SetText ("sportsmansDescription", Data.Loc.Get ("benchExpandIncreaseCap"));
			view.actionButtonPrefixText = Data.Loc.Get ("idUpgrade");
		}

		public void HideExpandWindow()
		{
			gui.buyWithResources.Hide ();
		}
	}
}
