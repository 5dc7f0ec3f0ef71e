/*
 * Gives the style window its club figures: the club room's name, the room capacity, the club's
 * size in cells, its expansion style points, and the count and total style of decor items. The
 * room name comes from the room manager, which holds the single club room. It is used both to ask
 * the capacity for expansion points and to ask the club logic for its cell size.
 */
using Bridge;
using Presentation.Facades;
using UnityEngine;
using System.Linq;
using Data;
using Data.Estate;
using Logic.Facades.Interfaces.Club;
using Logic.Rooms;

namespace Logic.Facades
{
    [AddComponentMenu("Kingdom/Logic/Facades/Style Window")]
    [DisallowMultipleComponent]
    [BindBridgeInterface(typeof(StyleWindowPresenter))]
    public class StyleWindowLogic : BaseLogicFacade
    {
        public string GetClubRoomName()
        {
            return gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.Club);
        }

        public RoomCapacity GetRoomCapacity()
        {
            return gameCore.roomManager.roomCapacity;
        }

        public int GetClubSize()
        {
             // The club logic must sit on the same GameObject as this facade.
             var lClub = GetComponent<ILogicClub>();
             return lClub.GetRoomSizeInCells(GetClubRoomName());   
        }

        public int GetGymSizeStylePoints()
        {
            return GetRoomCapacity().GetTotalExpandStylePoints(GetClubRoomName());
        }

        public int GetDecorsCount()
        {
             // Counts only decor items in the Idle state, across all equipment the manager holds.
             return gameCore.equipmentManager.equipment.Count(i => i.Value.estateType.itemType == EstateType.Subtype.Decor && i.Value.state == EquipmentState.Idle);
        }

        public int GetDecorsStyle()
        {
            // Uses the same Idle decor filter as GetDecorsCount and adds up each item's style
            // value.
            return gameCore.equipmentManager.equipment.Where(i => i.Value.estateType.itemType == EstateType.Subtype.Decor && i.Value.state == EquipmentState.Idle).Sum(i => i.Value.estateType.style);
        }
    }

}
