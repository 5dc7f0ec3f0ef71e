/*
 * Fills the style window from the style logic's room capacity and club data, and routes the
 * window's buttons. Subscribe stores the logic that UpdateView reads each time the window is
 * shown. Awake hooks the show event to a refresh plus clearing any selected character, and makes
 * the HUD style button open the window; the decor and expand buttons hide it and hand off to the
 * ultimate shop or to the club room's expansion.
 */
using Logic.Facades;
using Logic.Rooms;
using Presentation.Base;
using Presentation.Providers;
using View.UI;
using UnityEngine;
using UnityEngine.Events;
using Bridge;
using Data;
using Data.Person;

namespace Presentation.Facades
{
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/Presentation/Facades/Style Window")]
	[BindBridgeInterface(typeof(StyleWindowLogic))]
	public class StyleWindowPresenter : BasePresentationFacade<StyleWindowLogic>
	{
		View.UI.StyleWindowView view { get { return gui.styleWindow; } }

		[BindBridgeSubscribe]
		private void Subscribe(StyleWindowLogic styleWindowLogic)
		{
			logic = styleWindowLogic;
		}

		private void Awake()
		{
			view.OnShowHandler.AddListener(UpdateView);
			view.OnShowHandler.AddListener(() => 
			{
				var characterProvider = GetComponent<ICharacterInteractionProvider>();
				// The deselect call is skipped when nothing is selected, that is, when the id
				// equals PersonData.InvalidId.
				if (characterProvider.selectedCharacterId != PersonData.InvalidId)
					characterProvider.DeselectCharacter(characterProvider.selectedCharacterId);
			});

			view.onBuyDecorPress += this.ShowDecor;
			view.onGymExpandPress += this.ShowExpand;
			gui.hud.btnStyle.onClick.AddListener(() =>
			{
				this.view.Show();
			});
		}

		private void UpdateView()
		{
			string clubRoomName = this.logic.GetClubRoomName();
			RoomCapacity rc = this.logic.GetRoomCapacity();

			int totalClubPoints = rc.GetTotalStylePoints(clubRoomName);
			int normalClubPoints = rc.GetNormalStylePoints(clubRoomName);
			int normalClubPointsMax = rc.GetNormalStylePointsMax(clubRoomName);
			// The level comes from total style points, while the bar shows only normal points
			// against their maximum.
			int clubLevel = rc.GetStyleLevel(totalClubPoints);
			view.SetStyleLevelData(clubLevel, normalClubPoints, normalClubPointsMax);

			int gymSize = this.logic.GetClubSize();
			int gymSizePoints = this.logic.GetGymSizeStylePoints();
			view.SetStyleExpandData(gymSize, gymSizePoints);

			int decorCount = this.logic.GetDecorsCount();
			int decorsStylePoints = this.logic.GetDecorsStyle();
			view.SetDecorStylePoints(decorCount, decorsStylePoints);
		}

		private void ShowDecor()
		{
			this.view.Hide();

			this.gui.shopUltimate.Show();
			// PresentationUltimateShop and the interaction providers are looked up on this same
			// GameObject, so they must be attached alongside this presenter.
			PresentationUltimateShop ultimateShop = GetComponent<PresentationUltimateShop>();
			ultimateShop.ShowDecor();
		}

		private void ShowExpand()
		{
			this.view.Hide();

			IClubInteractionProvider clubInteractionProvider = GetComponent<IClubInteractionProvider>();
			clubInteractionProvider.GetRoomOfType(Data.Room.RoomType.Club).StartExpand();
		}
	}
}
