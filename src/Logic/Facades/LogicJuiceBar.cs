/*
 * Provides the juice bar's feature gate and its save block. The juice bar can be used only once
 * the sport club room has been expanded at least once. The saved object is replaced on default
 * init, on a successful deserialize, and after a failed load.
 */
using System;
using Data;
using Data.Room;
using Logic.Serialization;
using UnityEngine;

namespace Logic.Facades
{
    /// <summary>
    /// The juice bar: locked while the gym (the sport club) is; its block in the save holds no
    /// state yet.
    /// </summary>
    [AddComponentMenu("Kingdom/Logic/Facades/Logic Juice Bar")]
    [DisallowMultipleComponent]
    public class LogicJuiceBar : BaseLogicFacade, IPersistent
    {
        /// <summary>
        /// Starts as an empty object, and every later assignment is also non-null, so Serialize
        /// never returns null.
        /// </summary>
        JuiceBarPersistentData persistentData = new JuiceBarPersistentData();

        public bool isClubInEditMode
        {
            // Edit mode is read from the equipment manager, so the juice bar reports the club's
            // equipment edit state and keeps none of its own.
            get { return gameCore.equipmentManager.isInEditMode; }
        }

        public CanUseFeatureResult canUseMyFeature
        {
            get
            {
                string sportClub = gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub);
                // An expand stage of 0 means the club is not open; the result then carries the
                // level that unlocks the next expansion instead of the player's level.
                if (gameCore.roomManager.GetRoomExpandStage(sportClub) > 0)
                    return new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse, playerProfile.level);
                return new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedGym, gameCore.roomManager.GetNextExpandUnlockLevel(sportClub));
            }
        }

        public string propertyName { get { return propertyType.Name; } }

        public Type propertyType { get { return typeof(JuiceBarPersistentData); } }

        public void InitDefaultData()
        {
            persistentData = new JuiceBarPersistentData();
        }

        public bool Deserialize(object obj)
        {
            // A missing block counts as success and keeps the current data; only an object of
            // another type fails the load.
            if (obj == null)
                return true;
            JuiceBarPersistentData loaded = obj as JuiceBarPersistentData;
            if (loaded == null)
                return false;
            persistentData = loaded;
            return true;
        }

        public object Serialize()
        {
            return persistentData;
        }

        public void OnPreLoad()
        {
        }

        public void OnLoaded(bool success)
        {
            if (!success)
                InitDefaultData();
        }

        public void OnPostLoad(TimeSpan timePassedSinceSave)
        {
        }

        public void OnLoadSkipped()
        {
        }
    }
}
