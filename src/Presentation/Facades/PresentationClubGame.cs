/*
 * Connects the club's room views to the club logic in game mode and drives the HUD, windows and
 * unlock panels from the results. Start attaches handlers to the events of every room view and to
 * two static events, and OnDestroy removes the same handlers. Expanding runs in two steps. A
 * prepare request enters a preparation mode by showing a back button, setting the edit-mode flag,
 * hiding overhead UI and swapping the raycaster mask. A start request leaves that mode and opens a
 * purchase confirmation, which leads to BuyExpand and then OnExpandConfirmed. Sport club unlocking
 * moves between a cost message, a running timer and completion, using OnRoomUnlockRequest and
 * OnGymUnlockPressed.
 */
using System;
using System.Collections.Generic;
using Core.Timer;
using Data;
using Data.Person;
using Data.Room;
using Logic;
using UnityEngine;
using View.Rooms;
using View.UI;
using View.UI.HUD;
using View.UI.OverheadUI;
using Object = UnityEngine.Object;
using View.UI.Base;
using Bridge;
using Core.EventSystem;
using Logic.Player;
using Presentation.Helpers;
using Logic.Facades;
using Logic.Facades.Interfaces.Club;

namespace Presentation.Facades {
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Club Game")]
    [DisallowMultipleComponent]
    public class PresentationClubGame : PresentationClubBase {
        /// <summary>
        /// Event mask that replaces the main camera's PhysicsRaycaster mask during expand
        /// preparation, so only these layers receive pointer events.
        /// </summary>
        public LayerMask expandPreparationRaycastMask;
        /// <summary>
        /// Raycaster mask saved when preparation starts. It is null when no swap is active, so
        /// EndExpandPrepareState restores it only when something was saved.
        /// </summary>
        protected LayerMask? originalRaycasterMask;
        /// <summary>
        /// Room view currently in expand preparation, or null. CancelExpandPrepare checks it to
        /// decide whether there is anything to undo.
        /// </summary>
        protected IRoomView currentExpandPrepareRoom=null;

        /// <summary>
        /// Runs the base subscription first, then hooks the gym unlock button. Unsubscribe must
        /// remove exactly the same handler.
        /// </summary>
        [BindBridgeSubscribe]
        protected void Subscribe (ILogicClub logicClub) {
            base.Subscribe (logicClub);
            gui.gymUnlock.onUnlockPressed += OnGymUnlockPressed;
        }

        [BindBridgeUnsubscribe]
        protected void Unsubscribe (ILogicClub logicClub) {
            base.Unsubscribe (logicClub);
            gui.gymUnlock.onUnlockPressed -= OnGymUnlockPressed;
        }

        /// <summary>
        /// Attaches handlers only to the room views in rooms when Start runs. Rooms added to the
        /// dictionary later are not wired.
        /// </summary>
        protected void Start () {
            base.Start ();
            foreach (var room in rooms.Values) {
                room.transitionToRoomCheckRequest += OnTransitionToRoomCheckRequest;
                room.roomUnlockRequest += OnRoomUnlockRequest;
                room.startExpandRequest += OnStartExpandRequest;
                room.prepareToExpandRequest += OnPrepareToExpandRequest;
                room.deactivateRoomRequest += OnDeactivateRoomRequest;
                room.activateRoomRequest += OnActivateRoomRequest;
                room.onCannotExpand += OnCannotExpand;
            }

            // Static events hold references beyond this component's lifetime, so OnDestroy must
            // remove these two handlers.
            StaticEvent<LevelUpEvent.Delegate, int>.Event += OnLevelUp;
            StaticEvent<Logic.QuestsEvents.LaneQuestClaimedEvent.Delegate, LaneQuestLogic, int>.Event += LaneQuestClaimed;
        }

        /// <summary>
        /// Mirrors Start handler by handler. Any handler added there has to be removed here.
        /// </summary>
        protected void OnDestroy () {
            base.OnDestroy ();
            foreach (var room in rooms.Values) {
                room.transitionToRoomCheckRequest -= OnTransitionToRoomCheckRequest;
                room.roomUnlockRequest -= OnRoomUnlockRequest;
                room.startExpandRequest -= OnStartExpandRequest;
                room.prepareToExpandRequest -= OnPrepareToExpandRequest;
                room.deactivateRoomRequest -= OnDeactivateRoomRequest;
                room.activateRoomRequest -= OnActivateRoomRequest;
                room.onCannotExpand -= OnCannotExpand;
            }

            StaticEvent<LevelUpEvent.Delegate, int>.Event -= OnLevelUp;
            StaticEvent<Logic.QuestsEvents.LaneQuestClaimedEvent.Delegate, LaneQuestLogic, int>.Event -= LaneQuestClaimed;
        }

        /// <summary>
        /// Timer overload, used while an unlock is waiting to finish. It builds view data from the
        /// timer and shows the gym unlock panel.
        /// </summary>
        public override void ShowGymUnlockMessage (string title, string message, string roomname, TimerFloat timer) {
            var vd = new GymUnlockViewData (title, message, timer);
            gui.gymUnlock.UpdateView (vd);
            gui.gymUnlock.Show ();
        }

        /// <summary>
        /// Cost overload, used when the unlock still has to be paid for. The view data also
        /// receives the player profile provider.
        /// </summary>
        public override void ShowGymUnlockMessage (string title, string message, string roomName, Cost cost) {
            var vd = new GymUnlockViewData (title, message, cost, playerProfileInteractionProvider);
            gui.gymUnlock.UpdateView (vd);
            gui.gymUnlock.Show ();
        }

        /// <summary>
        /// The HUD is reset only for a known room. The default window is shown unless the
        /// buy-with-resources window is open, so an open purchase stays up. The style refresh runs
        /// for any room name.
        /// </summary>
        protected override void OnRoomDeactivatedEvent (string roomName) {
            base.OnRoomDeactivatedEvent (roomName);
            if (rooms.TryGetValue (roomName, out var room)) {
                gui.hud.SetHUDMode (HUD.HUDMode.None);

                if (gui.windows.GetCurrentType () != WindowTypes.BuyWithResources) gui.windows.ShowDefault ();
            }
            UpdateStyle ();
        }

        /// <summary>
        /// The HUD mode follows the room type. Room types other than SportClub and Club leave the
        /// HUD mode unchanged.
        /// </summary>
        protected override void OnRoomActivatedEvent (string roomName) {
            base.OnRoomActivatedEvent (roomName);
            if (rooms.TryGetValue (roomName, out var room)) {
                var type = room.roomConductor.roomSetupDataInfo.roomType;
                if (type == RoomType.SportClub) {
                    gui.hud.SetHUDMode (HUD.HUDMode.SportClub);
                } else if (type == RoomType.Club) {
                    gui.hud.SetHUDMode (HUD.HUDMode.Club);
                }
            }
        }

        /// <summary>
        /// Recomputes the expand badge state of every room. A running unlock timer takes priority:
        /// ExpandComplete if it has finished, otherwise ExpandPending with the remaining seconds (a
        /// timer at 12.5 gives Pending and 12.5). Without a timer, stage 0 is available only when
        /// the next unlock level is positive and reached (level 5 with the player at level 4 gives
        /// None). Later stages are available whenever an expand cost exists.
        /// </summary>
        [BindBridgeEvent ("onRoomsExpandAvailabilityUpdatedEvent")]
        void OnRoomsExpandAvailabilityUpdatedEvent () {
            foreach (var kvp in rooms) {
                var state = ExpandAvailabilityState.None;
                var availableInSeconds = 0f;

                var unlockTimer = logic.GetUnlockTimer (kvp.Key);
                if (unlockTimer != null) {
                    if (unlockTimer.secondsToFinish <= 0f) {
                        state = ExpandAvailabilityState.ExpandComplete;
                    } else {
                        state = ExpandAvailabilityState.ExpandPending;
                        availableInSeconds = unlockTimer.secondsToFinish;
                    }
                } else {
                    var stage = logic.GetRoomExpandStage (kvp.Key);
                    if (stage == 0) {
                        var level = logic.GetNextExpandUnlockLevel (kvp.Key);
                        if (level > 0&& playerProfileInteractionProvider.level >= level) {
                            state = ExpandAvailabilityState.ExpandAvailable;
                        }
                    } else {
                        var cost = logic.GetExpandCost (kvp.Key);
                        if (cost != null) state = ExpandAvailabilityState.ExpandAvailable;
                    }
                }

                kvp.Value.SetExpandAvailableState (state, availableInSeconds);
            }
        }

        /// <summary>
        /// Undoes what OnPrepareToExpandRequest set up. The saved mask is cleared after it is
        /// restored, so a later call does not reapply it.
        /// </summary>
        void EndExpandPrepareState () {
            gui.hud.ShowAll (true);
            gui.hud.HideBackButton ();
            gui.windows.states.inEditMode = false;
            OverheadUIManager.instance.SetDefaultDisplayMode (true);
            if (originalRaycasterMask != null) {
                var raycaster = Camera.main.gameObject.GetComponent<UnityEngine.EventSystems.PhysicsRaycaster>();
                if(raycaster!=null) {
                    raycaster.eventMask=originalRaycasterMask.Value;
                }
                originalRaycasterMask=null;
            }
        }

        /// <summary>
        /// A confirmation appears only for BlockGrid or SideBySide expand modes; other modes show
        /// nothing. Buying runs BuyExpand, and closing the window by user click calls ExpandEnded
        /// so the room leaves its expand state.
        /// </summary>
        void ShowExpandConfirm (string roomName, Cost cost, int blockIndex) {
            if (rooms.TryGetValue (roomName, out var roomView))
                if (roomView.roomConductor.roomSetupDataInfo.roomExpandMode == RoomExpandMode.BlockGrid || roomView.roomConductor.roomSetupDataInfo.roomExpandMode == RoomExpandMode.SideBySide) {
                    var sizeNum = logic.GetRoomSizeInCells (roomName, logic.GetRoomExpandStage (roomName));
                    var styleNum = logic.roomCapacity.GetStylePointsNextExpandLevel (roomName);

                    var confirmationWindow = PresentationBuyHelper.BuyWithResources (gui, playerProfileInteractionProvider, cost, () =>
                    {
                        BuyExpand (roomView, roomName, blockIndex);
                    });
                    confirmationWindow.header = Loc.Get ("expandHeader");
                    confirmationWindow.OnClosedByUserClick_Callback = roomView.ExpandEnded;
                    var header = confirmationWindow.IsolateHeader ("expandGym");
                    header.SetText ("newSize", sizeNum.ToString());
                    header.SetText ("newStyle", styleNum.ToString());
                    header.SetText ("expandNewGymSize", Loc.Get ("expandNewGymSize"));
                    header.SetText ("expandStyleReward", Loc.Get ("expandStyleReward"));
                    confirmationWindow.actionButtonPrefixText = Loc.Get("idExpand");
                }
        }

        /// <summary>
        /// Closes the purchase window when the expand succeeds. Otherwise the room is told that the
        /// expand ended.
        /// </summary>
        void BuyExpand (IRoomView room, string roomName, int blockIndex) {
            if (OnExpandConfirmed (roomName, blockIndex)) {
                gui.buyWithResources.Hide ();
            } else {
                room.ExpandEnded ();
            }
        }

        /// <summary>
        /// Reads the next unlock level of the room named "Club" and shows nothing in edit mode.
        /// </summary>
        void OnCannotExpand () {
            if (!logic.isEditMode) gui.confirmWnd.OnCantExpandConfirm (logic.GetNextExpandUnlockLevel ("Club"));
        }

        /// <summary>
        /// The field is cleared before EndExpandPrepareState and ExpandEnded run, so a nested call
        /// finds null and returns at once.
        /// </summary>
        void CancelExpandPrepare () {
            if (currentExpandPrepareRoom != null) {
                var room = currentExpandPrepareRoom;
                currentExpandPrepareRoom = null;
                EndExpandPrepareState ();
                room.ExpandEnded ();
            }
        }
        /// <summary>
        /// Returns true only after entering preparation. It returns false in edit mode or for an
        /// unknown room, and then nothing is changed.
        /// </summary>
        bool OnPrepareToExpandRequest (string roomName) {
            if (!logic.isEditMode) {
                if (rooms.TryGetValue (roomName, out var roomView)) {
                    currentExpandPrepareRoom = roomView;
                	// Deselects any selected character before the preparation mode starts.
                	if(characterInteractionProvider.selectedCharacterId != PersonData.InvalidId) characterInteractionProvider.DeselectCharacter (characterInteractionProvider.selectedCharacterId);
                    gui.hud.ShowBackButton (CancelExpandPrepare);
                    gui.windows.states.inEditMode = true;
                    OverheadUIManager.instance.SetDefaultDisplayMode (false);
                    // The original mask is saved only when the camera has a PhysicsRaycaster. With
                    // none, EndExpandPrepareState restores nothing.
                    var raycaster = Camera.main.gameObject.GetComponent<UnityEngine.EventSystems.PhysicsRaycaster>();
                    if(raycaster!=null) {
                        originalRaycasterMask=raycaster.eventMask;
                        raycaster.eventMask=expandPreparationRaycastMask;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Preparation is ended first, even in edit mode or for an unknown room.
        /// </summary>
        void OnStartExpandRequest (string roomName, int blockIndex) {
            currentExpandPrepareRoom=null;
            EndExpandPrepareState ();
            if (!logic.isEditMode) {
                if (rooms.TryGetValue (roomName, out var roomView)) {
                    var cost = logic.GetExpandCost (roomName);
                    var expandX = logic.CanExpandX (roomName);
                    var expandY = logic.CanExpandY (roomName);
                    // A null cost means the room cannot expand now, so the next unlock level is
                    // shown instead. With a cost, the room view checks the axes and the block, and
                    // the confirmation opens only if that check passes.
                    if (cost != null) {
                        if (roomView.CheckForExpandStart (expandX, expandY, blockIndex)) {
                            ShowExpandConfirm(roomName, cost, blockIndex);
                        }
                    } else {
                        if (!logic.isEditMode)  gui.confirmWnd.OnCantExpandConfirm (logic.GetNextExpandUnlockLevel(roomName));
                    }
                }
            }
        }

        /// <summary>
        /// The room leaves the candidate list, and preparation is cancelled only when the logic
        /// accepts the activation.
        /// </summary>
        void OnActivateRoomRequest (string roomName) {
            if(activeRoomCandidates.Contains(roomName)) activeRoomCandidates.Remove(roomName);
            if (logic.ActivateRoomRequest (roomName)) {
                CancelExpandPrepare ();
            }
        }

        /// <summary>
        /// Acts only for rooms in activeRoomCandidates and treats the list as a stack. After
        /// removal, the last remaining entry is activated again, and the room is deactivated only
        /// when none remain. Example: with [A, B], deactivating B activates A.
        /// </summary>
        void OnDeactivateRoomRequest (string roomName) {
            if(activeRoomCandidates.Contains(roomName)) {
	            CancelExpandPrepare ();
				activeRoomCandidates.Remove(roomName);
				if (activeRoomCandidates.Count == 0) {
		            logic.DeactivateRoomRequest(roomName);
				} else {
		            logic.ActivateRoomRequest(activeRoomCandidates[activeRoomCandidates.Count - 1]);
				}
            }
        }

        /// <summary>
        /// Returns true only for a known room whose expand the logic accepted; the view and style
        /// are then refreshed. On a rejected expand the room view is told the expand ended.
        /// </summary>
        bool OnExpandConfirmed (string roomName, int blockIndex) {
            if (rooms.TryGetValue (roomName, out var roomView)) {
                if (logic.TryExpandRequest (roomName, blockIndex)) {
                    roomView.UpdateExpand ();
                    UpdateStyle();
                    return true;
                }

                roomView.ExpandEnded ();
            }
            return false;
        }

        /// <summary>
        /// Decides whether a transition into the room is allowed. Expanded rooms (stage above 0)
        /// and rooms other than sport clubs are always allowed. For an unexpanded sport club, a
        /// negative unlock level refuses the transition. If the player's level is reached, only a
        /// finished timer allows it, with the result of completing the unlock. Otherwise the locked
        /// view may appear and the transition is refused.
        /// </summary>
        bool OnTransitionToRoomCheckRequest (string roomName) {
            if (logic.GetRoomExpandStage (roomName) > 0) return true;
            else if (rooms.TryGetValue (roomName, out var roomView)) {
                if (roomView.roomConductor.roomSetupDataInfo.roomType == RoomType.SportClub) {
                    var level = logic.GetNextExpandUnlockLevel (roomName);
                    if (level < 0) return false;
                    if (playerProfileInteractionProvider.level >= level) {
                        var unlockTimer = logic.GetUnlockTimer (roomName);
                        if (unlockTimer != null && unlockTimer.secondsToFinish <= 0f) {
                            return logic.CompleteUnlockRequest (roomName);
                        }
                    } else {
                        if (!logic.isEditMode) {
                            if (playerProfileInteractionProvider.level >= level) {
                                gui.sportClubLockedView.Show ();
                                gui.sportClubLockedView.description = Loc.Get($"unlock{roomName}AvailableMessage");
                            } else {
                                // While a tutorial runs, the locked view is not shown.
                                if (!logic.isAnyTutorialRunning) {
                                    gui.sportClubLockedView.Show ();
                                    gui.sportClubLockedView.description = Loc.Get($"unlock{roomName}Message", level);
                                }
                            }
                        }
                    }
                } else {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handles unlock requests for sport clubs only. A negative desiredExpandStage means the
        /// next stage: from stage 1 it becomes 2. The request proceeds only when the player's level
        /// is reached and the desired stage is at most one past the current one.
        /// </summary>
        void OnRoomUnlockRequest (string roomName, int desiredExpandStage) {
            if (rooms.TryGetValue (roomName, out var roomView))
                if (roomView.roomConductor.roomSetupDataInfo.roomType == RoomType.SportClub) {
                    var level = logic.GetNextExpandUnlockLevel (roomName);
                    // A negative unlock level means no further unlock exists, so an unavailable
                    // message is shown.
                    if (level < 0) {
                        gui.confirmWnd.OnCustom(Loc.Get($"unlock{roomName}Room{desiredExpandStage}Header"), Loc.Get($"unlock{roomName}Room{desiredExpandStage}InavailableMessage", level), null, false, null);
                    } else {
                        var stage = logic.GetRoomExpandStage (roomName);
                        if (desiredExpandStage < 0) desiredExpandStage = stage + 1;
                        if (playerProfileInteractionProvider.level >= level && desiredExpandStage <= stage + 1) {
                            var cost = logic.GetExpandCost (roomName);
                            // Returns without feedback when the logic gives no cost.
                            if (cost == null) return;
                            var unlockTimer = logic.GetUnlockTimer (roomName);
                            // With no timer the cost message is shown. Stage 0 uses the room-level
                            // text keys and later stages use per-stage keys.
                            if (unlockTimer == null) {
                                if (!logic.isEditMode) {
	                                if (stage == 0) {
	                                    ShowGymUnlockMessage (Loc.Get ($"unlock{roomName}Header"), Loc.Get ($"unlock{roomName}AvailableMessage"), roomName, cost);
	                                } else {
	                                    ShowGymUnlockMessage (Loc.Get ($"unlock{roomName}Room{desiredExpandStage}Header"), Loc.Get ($"unlock{roomName}Room{desiredExpandStage}Message"), roomName, cost);
	                                }
                                }
                            } else if (unlockTimer.secondsToFinish <= 0f) {
                                if (logic.CompleteUnlockRequest (roomName)) {
                                    roomView.TransitionToUnlockedRoom (stage);
                                }
                                gui.gymUnlock.Hide();
                            } else {
                                if (!logic.isEditMode) {
	                                if (stage == 0) {
	                                    ShowGymUnlockMessage (Loc.Get ($"unlock{roomName}Header"), Loc.Get ($"unlock{roomName}Waiting"), roomName, unlockTimer);
	                                } else {
	                                    ShowGymUnlockMessage (Loc.Get ($"unlock{roomName}Room{desiredExpandStage}Header"), Loc.Get ($"unlock{roomName}Room{desiredExpandStage}WaitMessage"), roomName, unlockTimer);
	                                }
                                }
                            }
                        } else {
                            // Outside edit mode, stage 0 shows the locked view. Later stages show
                            // the level required for the requested stage.
                            if (!logic.isEditMode) {
	                            if (stage == 0) {
	                                if (playerProfileInteractionProvider.level >= level) {
	                                    gui.sportClubLockedView.Show ();
	                                    gui.sportClubLockedView.description = Loc.Get($"unlock{roomName}AvailableMessage");
	                                } else {
	                                    if (!logic.isAnyTutorialRunning) {
	                                        gui.sportClubLockedView.Show ();
	                                        gui.sportClubLockedView.description = Loc.Get($"unlock{roomName}Message", level);
	                                    }
	                                }
	                            } else {
	                                gui.confirmWnd.OnCustom(Loc.Get($"unlock{roomName}Room{desiredExpandStage}Header"), Loc.Get($"unlock{roomName}Room{desiredExpandStage}InavailableMessage", logic.GetExpandUnlockLevel(roomName,desiredExpandStage)), null, false, null);
	                            }
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// Handles the unlock button for the room the logic returns for type SportClub. With no
        /// timer it starts the unlock, then shows a waiting message if a timer now exists. Without
        /// a timer after starting, the unlock counts as immediate, so the panel hides and the room
        /// transitions. With an existing timer it tries to complete the unlock.
        /// </summary>
        void OnGymUnlockPressed () {
            var roomName = logic.GetRoomNameOfType (RoomType.SportClub);
            if (rooms.TryGetValue (roomName, out var roomView) && roomView.roomConductor.roomSetupDataInfo.roomType == RoomType.SportClub) {
                var unlockTimer = logic.GetUnlockTimer (roomName);
                var stage = logic.GetRoomExpandStage (roomName);
                if (unlockTimer == null) {
                    if (logic.TryUnlockRequest (roomName)) {
                        unlockTimer = logic.GetUnlockTimer (roomName);
                        if (unlockTimer != null) {                            
                            if (stage == 0) {
                                ShowGymUnlockMessage (Loc.Get ($"unlock{roomName}Header"), Loc.Get ($"unlock{roomName}Waiting"), roomName, unlockTimer);
                            } else {
                                // The keys name the stage being unlocked: from stage 1 they use
                                // "Room2".
                                ShowGymUnlockMessage (Loc.Get ($"unlock{roomName}Room{stage+1}Header"), Loc.Get ($"unlock{roomName}Room{stage+1}Message"), roomName, unlockTimer);
                            }
                        } else {
                            gui.gymUnlock.Hide ();
                            roomView.TransitionToUnlockedRoom (stage);
                        }
                    }
                } else {
                    if (logic.CompleteUnlockRequest (roomName)) {
                        roomView.TransitionToUnlockedRoom (stage);
                        gui.gymUnlock.Hide ();
                    }
                }
            }
        }

        /// <summary>
        /// A level change can change style values, so the style display is refreshed.
        /// </summary>
        void OnLevelUp (int level) {
            UpdateStyle();
        }

        /// <summary>
        /// Any claimed lane quest refreshes fit points; the quest and its index are not used.
        /// </summary>
        void LaneQuestClaimed (LaneQuestLogic laneQuestLogic, int i) {
            UpdateFitPoints();
        }

    }
}
