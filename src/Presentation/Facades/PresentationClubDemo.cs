/*
 * Demo version of the club facade. On start it hooks each room's transition-check, activate and
 * deactivate requests and clears the HUD mode. It also shows a back button that plays the splash
 * screen and then schedules a switch to the main game from file. Activate requests go straight to
 * logic. A deactivate request falls back to the most recent remaining candidate room, so leaving a
 * room returns to the one entered before it.
 */
using System;
using System.Collections;
using Core;
using UnityEngine;
using View.Rooms;
using View.UI.HUD;

namespace Presentation.Facades
{
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Club Demo")]
    [DisallowMultipleComponent]
    public class PresentationClubDemo : PresentationClubBase
    {
        protected new void Start()
        {
            // Runs the base setup first, so the floor pointer events are hooked and the point
            // caches are reset.
            base.Start();

            foreach (IRoomView room in rooms.Values)
            {
                room.transitionToRoomCheckRequest += OnTransitionToRoomCheckRequest;
                room.deactivateRoomRequest += OnDeactivateRoomRequest;
                room.activateRoomRequest += OnActivateRoomRequest;
            }

            gui.hud.SetHUDMode(HUD.HUDMode.None);

            gui.hud.ShowBackButton(() =>
            {
                // The button is hidden before the switch job starts.
                gui.hud.HideBackButton();
                StartCoroutine(SwitchBackToGameModeJob());
            });
        }

        protected new void OnDestroy()
        {
            base.OnDestroy();

            foreach (IRoomView room in rooms.Values)
            {
                room.transitionToRoomCheckRequest -= OnTransitionToRoomCheckRequest;
                room.deactivateRoomRequest -= OnDeactivateRoomRequest;
                room.activateRoomRequest -= OnActivateRoomRequest;
            }
        }

        private void OnActivateRoomRequest(string roomName)
        {
            // The room is added back as a candidate when logic sends its activation event; the
            // result of ActivateRoomRequest is not used.
            if (activeRoomCandidates.Contains(roomName)) activeRoomCandidates.Remove(roomName);

            if (logic.ActivateRoomRequest(roomName))
            {
            }
        }

        /// <summary>
        /// With candidates [A, B], deactivating B leaves [A] and logic is asked to activate A;
        /// deactivating A then empties the list and logic deactivates A. Names that are not
        /// candidates are ignored.
        /// </summary>
        private void OnDeactivateRoomRequest(string roomName)
        {
            if (activeRoomCandidates.Contains(roomName))
            {
                activeRoomCandidates.Remove(roomName);
                if (activeRoomCandidates.Count == 0)
                {
                    logic.DeactivateRoomRequest(roomName);
                }
                else
                {
                    logic.ActivateRoomRequest(activeRoomCandidates[activeRoomCandidates.Count - 1]);
                }
            }
        }

        /// <summary>
        /// Rooms past expand stage 0 always pass. A SportClub room at stage 0 passes only when a
        /// next unlock level exists, meaning it is not negative, and the player's level has reached
        /// it. Other known rooms pass, and unknown names fail.
        /// </summary>
        private bool OnTransitionToRoomCheckRequest(string roomName)
        {
            if (logic.GetRoomExpandStage(roomName) > 0) return true;
            else
            {
                IRoomView roomView;
                if (rooms.TryGetValue(roomName, out roomView))
                {
                    if (roomView.roomConductor.roomSetupDataInfo.roomType == Data.Room.RoomType.SportClub)
                    {
                        int unlockLevel = logic.GetNextExpandUnlockLevel(roomName);
                        if (unlockLevel < 0) return false;
                        else return playerProfileInteractionProvider.level >= unlockLevel;
                    }
                    else
                    {
                        return true;
                    }
                }
                else return false;
            }
        }

        #region Private members

        private IEnumerator SwitchBackToGameModeJob()
        {
            // The mode switch is scheduled only after the splash screen reports that it is fully
            // shown.
            bool splashShowComplete = false;
            PersistentCore.instance.splashScreenView.Show(() => splashShowComplete = true, false);
            yield return new WaitUntil(() => splashShowComplete);
            PersistentCore.ScheduleGameModeSwitching(GameMode.MainGame, DemoLevelSource.FromFile);
        }

        #endregion
    }
}
