namespace Logic.Core
{
    // Looks up an exercise by its id (null when unknown); the JSON converters resolve saved ids through it.
    public interface IExerciseProvider
    {
        Data.Exercise GetExercise(int id);
    }
}
