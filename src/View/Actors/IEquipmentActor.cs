using Data.Estate.Info;
using UnityEngine;
using View.NavigationHelpers;

namespace View.Actors
{
    /// <summary>
    /// A piece of equipment in a room as characters use it: where to stand before and after, and
    /// where to be while exercising.
    /// </summary>
    public interface IEquipmentActor : IActor
    {
        IEquipmentInfo equipmentInfo { get; }

        NavigationPoint GetClosestApproachingPoint(Vector3 fromWorldPosition, int exerciseTier);

        NavigationPoint GetLeavingPoint(Vector3 fromWorldPosition);

        /// <summary>
        /// Takes the user on the equipment; returns the point it works at for that tier.
        /// </summary>
        NavigationPoint StartUsingEquipment(Transform user, int exerciseTier);

        void StopUsingEquipment();
    }
}
