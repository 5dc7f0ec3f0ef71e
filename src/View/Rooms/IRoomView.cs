using System;
using Data.Room;
using Presentation.Providers;
using UnityEngine;
using View.Actors;

namespace View.Rooms
{
    /// <summary>
    /// A room of the club as the presenters see it: its layout, its state (active, size, walls and
    /// floor, expand availability), its zones, and the requests it makes when the player taps it
    /// (enter, unlock, expand) and the taps on its floor.
    /// </summary>
    public interface IRoomView
    {
        RoomConductor roomConductor { get; }

        GameObject roomObject { get; }

        /// <summary>
        /// How the actors of this room are shown now.
        /// </summary>
        DisplayMode actorsDisplayMode { get; }

        event FloorPointerClickEvent floorPointerClickEvent;
        event FloorPointerDownEvent floorPointerDownEvent;
        event FloorPointerUpEvent floorPointerUpEvent;

        event Action<string> activateRoomRequest;
        event Action<string> deactivateRoomRequest;
        /// <summary>
        /// Asked before the camera goes into the room; false keeps it out.
        /// </summary>
        event Func<string, bool> transitionToRoomCheckRequest;
        /// <summary>
        /// The room asks to be unlocked to the given expand stage (-1: the next one).
        /// </summary>
        event Action<string, int> roomUnlockRequest;
        /// <summary>
        /// The player picked where to expand (block index, or -1).
        /// </summary>
        event Action<string, int> startExpandRequest;
        /// <summary>
        /// Asked before the expand markers are shown; false cancels.
        /// </summary>
        event Func<string, bool> prepareToExpandRequest;
        event Action onCannotExpand;

        void SetNewSize(int expandLevel, RoomCoordinates newSize, bool[] unlockedBlocks, bool animate);

        void SetActiveState(bool state);

        void SetWallsSprite(Sprite sprite);

        void SetFloorSprite(Sprite sprite);

        void SetExpandAvailableState(ExpandAvailabilityState state, float availableInSeconds);

        void StartTransitionToRoom();

        void TransitionToUnlockedRoom(int initialExpandStage);

        void StartExpand();

        bool CheckForExpandStart(bool canExpandX, bool canExpandY, int blockIndex);

        void ExpandEnded();

        void UpdateExpand();

        bool GetZoneCenter(string zoneName, out Vector3 position);

        bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position);

        bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position, out Quaternion rotation);
    }
}
