/*
 * Serializable state of a person in a room: identity, movement, appearance and current workout.
 * Only fields marked JsonProperty are saved. The public constructor creates a fresh person, and
 * the protected one lets Json.NET fill a saved one. Two derived flags read the state: one for
 * training and one for selection.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Data.Person
{
[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
public class PersonData
{
    public static readonly int InvalidId = -1;

    /// <summary>
    /// A new person starts in Entering with no equipment, no exercise and DateTime.MinValue as the
    /// end time. The equipment sentinel comes from EquipmentData.InvalidId.
    /// </summary>
    public PersonData(int id, int level, string roomName)
    {
        this.id = id;
        this.state = PersonState.Entering;
        this.level = level;
        this.roomName = roomName;

        this.workoutEquipmentId = Data.Estate.EquipmentData.InvalidId;
        this.workoutExercise = null;
        this.exerciseEndTime = DateTime.MinValue;
    }

    /// <summary>
    /// Json.NET uses this constructor, so the field initializers apply. workoutEquipmentId stays 0,
    /// not the invalid sentinel, unless the saved data supplies it.
    /// </summary>
    [JsonConstructor]
    protected PersonData() {}

    [JsonProperty] public int id = 0;
    [JsonProperty] public string name = null;
    [JsonProperty] public PersonState state;
    [JsonProperty] public int level = 0;
    [JsonProperty] public Data.Room.RoomCoordinates position = null;
    [JsonProperty] public float heading = 0;
    [JsonProperty] public string roomName = null;

    [JsonProperty] public PersonAppearance appearance = new PersonAppearance();

    [JsonProperty] public int workoutEquipmentId = 0;
    [JsonProperty] public Exercise workoutExercise = null;
    [JsonProperty] public DateTime exerciseEndTime;

    public bool isTraining
    {
        get
        {
            return this.state == PersonState.Workout || this.state == PersonState.WorkoutPending;
        }
    }

    /// <summary>
    /// WorkoutPending counts as training but not as selectable. Workout counts as both.
    /// </summary>
    public bool isSelectable
    {
        get
        {
            return this.state == PersonState.Idle || this.state == PersonState.Workout ||
                   this.state == PersonState.ExerciseComplete;
        }
    }
}
}
