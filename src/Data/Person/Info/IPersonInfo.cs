using System;
using Data.Room;

namespace Data.Person.Info
{
    /// <summary>
    /// What the views may read of a character, without changing it.
    /// </summary>
    public interface IPersonInfo
    {
        int id { get; }
        string name { get; }
        PersonState state { get; }
        int level { get; }
        RoomCoordinates position { get; }
        float heading { get; }
        PersonAppearance appearance { get; }
        string roomName { get; }
        int workoutEquipmentId { get; }
        Exercise workoutExercise { get; }
        DateTime exerciseEndTime { get; }
        bool isSelectable { get; }
        bool isTraining { get; }
    }
}
