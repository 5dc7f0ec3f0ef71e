using System;
using System.Collections.Generic;
using Bridge;
using Core;
using Core.EventSystem;
using Data;
using Data.Estate;
using Data.Estate.Static;
using Data.Person;
using Data.Room;
using Logic.Estate;
using Logic.Facades.Interfaces.EquipmentManager;
using Presentation.Base;
using Presentation.Helpers;
using Presentation.Providers;
using UnityEngine;
using UnityEngine.EventSystems;
using View.Actors;
using View.Rooms;

namespace Presentation.Facades
{
    /// <summary>
    /// Presenter of the equipment manager: one equipment actor per piece, placed in its room; taps
    /// select pieces, the selection is announced to the other presenters and fills the HUD's
    /// exercise selector; pieces waiting for the player (assembly, repair, locked places) offer
    /// their action when tapped; in edit mode a floor tap moves the selected piece. The main game
    /// uses it as it is.
    /// </summary>
    [BindBridgeInterface(typeof(ILogicEquipmentManager))]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Equipment Manager")]
    [DisallowMultipleComponent]
    public class PresentationEquipmentManagerBase : BasePresentationFacade<ILogicEquipmentManager>, IEquipmentInteractionProvider, IActorSharedDataProvider
    {
        protected static readonly string nameFormatString = "E:{0} {1}";

        [Tooltip("Actor made for every piece of equipment.")]
        public GameObject equipmentActorPrefab;

        protected readonly Dictionary<int, EquipmentActor> actors = new Dictionary<int, EquipmentActor>();

        public event OnEquipmentSelected onEquipmentSelected;
        public event OnEquipmentDeselected onEquipmentDeselected;

        public int selectedEquipmentId
        {
            get { return logic != null ? logic.selectedEquipmentId : EquipmentData.InvalidId; }
        }

        [BindBridgeSubscribe]
        protected void Subscribe(ILogicEquipmentManager logicEquipmentManager)
        {
            logic = logicEquipmentManager;
        }

        [BindBridgeUnsubscribe]
        protected void Unsubscribe(ILogicEquipmentManager logicEquipmentManager)
        {
            logic = null;
        }

        /// <summary>
        /// The equipment events are static and the logic sends the births when the game loads,
        /// after both sides woke, so listening starts here.
        /// </summary>
        protected virtual void Awake()
        {
            StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Event += OnEquipmentBirth;
            StaticEvent<EquipmentDeathEvent.Delegate, int>.Event += OnEquipmentDeath;
            StaticEvent<BindStaticEquipmentEvent.Delegate, StaticEquipmentID, Equipment>.Event += OnBindStaticEquipment;
            StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Event += OnEquipmentSelection;
            StaticEvent<EquipmentUpgradedEvent.Delegate, Equipment, int>.Event += OnEquipmentUpgraded;
            StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>.Event += OnEquipmentAssemblyConfirmed;
        }

        protected virtual void Start()
        {
            if (clubInteractionProvider != null)
            {
                clubInteractionProvider.onRoomActivatedEvent += OnRoomDisplayChanged;
                clubInteractionProvider.onRoomDeactivatedEvent += OnRoomDisplayChanged;
                clubInteractionProvider.onFloorPointerClick += OnFloorPointerClick;
            }

            var panel = gui.hud.exerciseSelectorPanel;
            panel.exercise1SelectHandler += () => OnExerciseSelected(0);
            panel.exercise2SelectHandler += () => OnExerciseSelected(1);
            panel.exercise3SelectHandler += () => OnExerciseSelected(2);
            panel.upgradeButtonHandler += OnUpgradeClick;
        }

        protected virtual void OnDestroy()
        {
            StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Event -= OnEquipmentBirth;
            StaticEvent<EquipmentDeathEvent.Delegate, int>.Event -= OnEquipmentDeath;
            StaticEvent<BindStaticEquipmentEvent.Delegate, StaticEquipmentID, Equipment>.Event -= OnBindStaticEquipment;
            StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Event -= OnEquipmentSelection;
            StaticEvent<EquipmentUpgradedEvent.Delegate, Equipment, int>.Event -= OnEquipmentUpgraded;
            StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>.Event -= OnEquipmentAssemblyConfirmed;

            if (clubInteractionProvider != null)
            {
                clubInteractionProvider.onRoomActivatedEvent -= OnRoomDisplayChanged;
                clubInteractionProvider.onRoomDeactivatedEvent -= OnRoomDisplayChanged;
                clubInteractionProvider.onFloorPointerClick -= OnFloorPointerClick;
            }

            // The actors stand in the scene's rooms, which outlive this presenter.
            foreach (EquipmentActor actor in actors.Values)
            {
                if (actor != null)
                    actor.Destroy();
            }
            actors.Clear();
        }

        #region IEquipmentInteractionProvider

        public IEquipmentActor GetEquipmentActor(int id)
        {
            EquipmentActor actor;
            actors.TryGetValue(id, out actor);
            return actor;
        }

        public void DeselectEquipmentIfSelectedRequest(int id)
        {
            if (logic != null)
                logic.DeselectEquipmentIfSelectedRequest(id);
        }

        #endregion

        /// <summary>
        /// Turns edit mode on or off: while on, windows stay closed, a floor tap moves the selected
        /// piece and the HUD back button ends it.
        /// </summary>
        public void SetEditMode(bool editMode)
        {
            if (logic == null)
                return;

            logic.SetEditModeRequest(editMode);
            gui.windows.states.inEditMode = logic.isInEditMode;
            if (logic.isInEditMode)
                gui.hud.ShowBackButton(() => SetEditMode(false));
            else
                gui.hud.HideBackButton();
        }

        #region Actors

        void OnEquipmentBirth(Equipment equipment, bool restored)
        {
            if (actors.ContainsKey(equipment.id))
                return;

            IRoomView room = clubInteractionProvider != null ? clubInteractionProvider.GetRoom(equipment.roomName) : null;
            if (room == null)
            {
                Debug.LogErrorFormat("Cannot find room '{0}' for equipment {1}.", equipment.roomName, equipment.id);
                return;
            }

            GameObject actorObject = Instantiate(equipmentActorPrefab);
            actorObject.name = string.Format(nameFormatString, equipment.id, equipment.estateType.locNameId);

            EquipmentActor actor = actorObject.GetComponent<EquipmentActor>();
            if (actor == null)
            {
                Debug.LogError("Equipment actor prefab has no EquipmentActor component.");
                Destroy(actorObject);
                return;
            }

            actor.pointerClickEvent.AddListener(OnEquipmentClick);
            actor.Init(this, equipment.id, equipment, room.roomConductor, room.actorsDisplayMode);
            actors.Add(equipment.id, actor);

            // A bought piece is shown to the player where it was put.
            if (!restored)
                TransitionCameraTo(actor.position);
        }

        void OnEquipmentDeath(int id)
        {
            EquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                actors.Remove(id);
                actor.Destroy();
            }
        }

        /// <summary>
        /// A fixed piece stands on the room's object of the same name when the room has one.
        /// </summary>
        void OnBindStaticEquipment(StaticEquipmentID staticEquipmentId, Equipment equipment)
        {
            EquipmentActor actor;
            if (!actors.TryGetValue(equipment.id, out actor) || actor.roomConductor == null)
                return;

            Transform place = FindDeepChild(actor.roomConductor.roomObject.transform, staticEquipmentId.name);
            if (place != null && place != actor.transform)
            {
                actor.transform.position = place.position;
                actor.transform.rotation = place.rotation;
            }
        }

        /// <summary>
        /// A piece put up counts for its room's style from now on.
        /// </summary>
        void OnEquipmentAssemblyConfirmed(Equipment equipment)
        {
            var club = GetComponent<PresentationClubBase>();
            if (club != null)
                club.OnEquipmentChanged();
        }

        void OnRoomDisplayChanged(string roomName)
        {
            IRoomView room = clubInteractionProvider.GetRoom(roomName);
            if (room == null)
                return;

            foreach (EquipmentActor actor in actors.Values)
            {
                if (actor.equipmentInfo.roomName == roomName)
                    actor.SetDisplayMode(room.actorsDisplayMode);
            }
        }

        static Transform FindDeepChild(Transform parent, string childName)
        {
            foreach (Transform child in parent)
            {
                if (child.name == childName)
                    return child;
                Transform found = FindDeepChild(child, childName);
                if (found != null)
                    return found;
            }
            return null;
        }

        #endregion

        #region Selection

        void OnEquipmentClick(int id, PointerEventData eventData)
        {
            if (logic == null || gui.windows.GetCurrentType() == View.UI.WindowTypes.PopUp)
                return;

            // A second tap on a selected piece that can be moved picks it up for editing; on one
            // that cannot (broken, or selected with its user) it offers its action again.
            if (logic.selectedEquipmentId == id && !logic.isInEditMode)
            {
                Equipment equipment = logic.GetEquipment(id);
                if (equipment != null && equipment.isEditable)
                {
                    SetEditMode(true);
                    logic.SelectEquipmentRequest(id);
                }
                else if (equipment != null)
                {
                    OfferAction(equipment);
                }
                return;
            }

            logic.SelectEquipmentRequest(id);
        }

        void OnEquipmentSelection(Equipment equipment, bool selected)
        {
            EquipmentActor actor;
            if (actors.TryGetValue(equipment.id, out actor))
                actor.SetSelection(selected);

            if (selected)
            {
                if (onEquipmentSelected != null)
                    onEquipmentSelected(equipment.id, equipment);

                if (!logic.isInEditMode)
                    OfferAction(equipment);
            }
            else
            {
                gui.hud.exerciseSelectorPanel.Hide();

                if (onEquipmentDeselected != null)
                    onEquipmentDeselected(equipment.id);
            }
        }

        /// <summary>
        /// What a tap on a piece offers, by its state: the exercises of a training piece; skipping an
        /// assembly or a repair for bucks; unpacking an assembled piece; repairing a broken one;
        /// buying the equipment of a locked place in the shop. Everything but the exercises ends
        /// the selection.
        /// </summary>
        void OfferAction(Equipment equipment)
        {
            int id = equipment.id;
            switch (equipment.state)
            {
                case EquipmentState.Idle:
                case EquipmentState.Working:
                    // Sport equipment is trained on through its own window, decor has no exercises.
                    if (equipment.estateType.itemType == EstateType.Subtype.Training || equipment.estateType.itemType == EstateType.Subtype.ActiveDecor)
                        ShowExerciseSelector(equipment);
                    return;

                case EquipmentState.Assembling:
                {
                    int seconds = Mathf.Max(0, Mathf.RoundToInt((float)(equipment.assemblyEndTime - DateTime.UtcNow).TotalSeconds));
                    int cost = DynamicPrice.GetSkipCost(seconds);
                    gui.confirmWnd.OnCustom(Loc.Get("skipAssemblyHeader"), Loc.Get("skipAssemblyMessage", cost), null, true);
                    gui.confirmWnd.OnConfirm = () => logic.SkipAssemblyRequest(id);
                    break;
                }

                case EquipmentState.AssemblyComplete:
                    logic.ConfirmAssemblyCompleteRequest(id);
                    break;

                case EquipmentState.Broken:
                    gui.confirmWnd.OnCustom(Loc.Get("repairEquipmentHeader"), Loc.Get("repairEquipmentMessage"), null, true);
                    gui.confirmWnd.OnConfirm = () => logic.RepairEquipmentRequest(id);
                    break;

                case EquipmentState.Repairing:
                {
                    int cost = logic.GetSkipRepairCost(id);
                    gui.confirmWnd.OnCustom(Loc.Get("skipRepairHeader"), Loc.Get("skipRepairMessage", cost), null, true);
                    gui.confirmWnd.OnConfirm = () => logic.SkipRepairEquipmentRequest(id);
                    break;
                }

                case EquipmentState.Locked:
                {
                    var shop = GetComponent<PresentationUltimateShop>();
                    if (shop != null)
                    {
                        gui.shopUltimate.Show();
                        shop.ShowSportEquip();
                    }
                    break;
                }

                default:
                    return;
            }

            logic.DeselectEquipmentIfSelectedRequest(id);
        }

        void OnEquipmentUpgraded(Equipment equipment, int newUpgradeLevel)
        {
            if (logic != null && logic.selectedEquipmentId == equipment.id && !logic.isInEditMode)
                ShowExerciseSelector(equipment);
        }

        #endregion

        #region Exercise selector

        /// <summary>
        /// The exercises of the piece, with its upgrade state; they can be picked while a
        /// character is selected.
        /// </summary>
        void ShowExerciseSelector(Equipment equipment)
        {
            var panel = gui.hud.exerciseSelectorPanel;
            if (equipment.estateType.exercises == null || equipment.estateType.exercises.Length == 0)
            {
                panel.Hide();
                return;
            }

            panel.UpdateIcons(equipment.estateType);

            int nextUpgradeLevel;
            var upgradeState = logic.GetUpgradeAvailability(equipment.id, out nextUpgradeLevel);
            panel.SetUpgradeStates(upgradeState, equipment.upgradeLevel, nextUpgradeLevel);

            panel.Show();
            panel.SetActiveMode(characterInteractionProvider != null && characterInteractionProvider.selectedCharacterId != PersonData.InvalidId);
        }

        void OnExerciseSelected(int index)
        {
            if (logic == null)
                return;

            int equipmentId = logic.selectedEquipmentId;
            Equipment equipment = logic.GetEquipment(equipmentId);
            if (equipment == null || equipment.estateType.exercises == null || index >= equipment.estateType.exercises.Length)
                return;

            int characterId = characterInteractionProvider != null ? characterInteractionProvider.selectedCharacterId : PersonData.InvalidId;
            if (characterId == PersonData.InvalidId)
            {
                // Nobody to train: the panel asks the player to pick a client first.
                gui.hud.exerciseSelectorPanel.activeSelectClientMessage = true;
                return;
            }

            if (logic.UseEquipmentRequest(characterId, equipmentId, equipment.estateType.exercises[index]))
                logic.DeselectEquipmentIfSelectedRequest(equipmentId);
        }

        /// <summary>
        /// Upgrades paid with resources go through the buy window, which offers bucks for what is
        /// missing; other prices are asked for directly.
        /// </summary>
        void OnUpgradeClick()
        {
            if (logic == null)
                return;

            int equipmentId = logic.selectedEquipmentId;
            Cost cost = logic.GetUpgradeCost(equipmentId);
            if (cost == null)
                return;

            if (cost.type == Cost.CostType.ResourcesOnly || cost.type == Cost.CostType.ResourcesAndCoins)
            {
                var view = PresentationBuyHelper.BuyWithResources(gui, playerProfileInteractionProvider, cost, () =>
                {
                    if (logic.UpgradeEquipmentRequest(equipmentId))
                        gui.buyWithResources.Hide();
                });
                if (view != null)
                    view.header = Loc.Get("upgradeEquipmentHeader");
            }
            else
            {
                logic.UpgradeEquipmentRequest(equipmentId);
            }
        }

        #endregion

        #region Edit mode

        /// <summary>
        /// Outside edit mode a floor tap drops the equipment selection; in edit mode it moves the
        /// selected piece to the tapped cell.
        /// </summary>
        void OnFloorPointerClick(PointerEventData eventData, string roomName)
        {
            if (logic == null || gui.windows.GetCurrentType() == View.UI.WindowTypes.PopUp)
                return;

            int id = logic.selectedEquipmentId;
            if (id == EquipmentData.InvalidId)
                return;

            if (!logic.isInEditMode)
            {
                logic.DeselectEquipmentIfSelectedRequest(id);
                return;
            }

            EquipmentActor actor;
            IRoomView roomView = clubInteractionProvider.GetRoom(roomName);
            if (roomView == null || roomView.roomConductor == null || !actors.TryGetValue(id, out actor) || actor.equipmentInfo.roomName != roomName)
                return;

            // The tap relative to the room origin on the floor plane, rounded to a cell.
            Vector3 target = eventData.pointerPressRaycast.worldPosition;
            Vector3 roomOrigin = roomView.roomObject.transform.position;
            Vector2 locationInsideRoom = new Vector2(target.x - roomOrigin.x, target.z - roomOrigin.z);
            RoomCoordinates cell = roomView.roomConductor.coordsMapper.ConvertPositionToRoomCoordinatesRounded(locationInsideRoom);

            var placement = new EquipmentPlacement(cell, actor.equipmentInfo.placement.heading);
            if (logic.MoveEquipmentRequest(id, placement))
                actor.SetPlacement(placement);
        }

        #endregion
    }
}
