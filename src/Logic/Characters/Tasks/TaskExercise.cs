/*
 * Takes a person through one exercise on a piece of equipment: walk to it, run the workout until
 * the person's stored end time, then end the workout on both the person and the equipment. The
 * first constructor starts a new pending exercise and queues a TaskGoto to the equipment. The
 * second constructor resumes a workout from the person's saved end time and exercise. OnActivated
 * turns a pending workout into a running one. OnUpdate polls the time left against UtcNow.
 * OnAborted ends a running workout as skipped, or cancels one that is still pending.
 */
using System;
using Data;
using Data.Estate;
using Data.Person;
using Logic.Estate;

namespace Logic.Characters.Tasks
{
    public class TaskExercise : Task
    {
        public event Action on30SecToFinish;

        public TaskExercise(Person person, Equipment equipment, Exercise exercise, TimeSpan? customDuration)
            : base(person)
        {
            this.equipment = equipment;
            // At player level 1 the duration is capped at 30 seconds and customDuration is
            // ignored, so a 120 s exercise becomes 30 s and a 20 s one stays 20 s. At other levels
            // customDuration wins when given, otherwise the exercise's own duration is used.
            initialDuration = person.personManager.gameCore.playerProfile.level == 1
                ? exercise.duration > TimeSpan.FromSeconds(30) ? TimeSpan.FromSeconds(30) : exercise.duration
                : customDuration == null
                    ? exercise.duration
                    : customDuration.Value;
            this.exercise = exercise;
            person.StartPendingExercise(equipment, exercise, initialDuration);
            equipment.StartPendingExercise(person, exercise);
            // The walk runs, has priorityDelta 2, up to 3 retries with no delay, and cannot be
            // interrupted.
            AddTask(new TaskGoto(
                person,
                new Data.Room.CharacterDestination(equipment, exercise.tier),
                true, 2, 3, 0f, true)
            );
        }

        public TaskExercise(Person person, Equipment equipment)
            : base(person)
        {
            this.equipment = equipment;
            // The resume path neither starts a pending exercise nor queues a walk. If the saved
            // end time has already passed, this duration is negative.
            initialDuration = person.data.exerciseEndTime - DateTime.UtcNow;
            exercise = person.data.workoutExercise;
        }

        public void UpdateDuration()
        {
            initialDuration = person.data.exerciseEndTime - DateTime.UtcNow;
        }

        protected override bool isInterruptable { get { return false; } }

        protected override void OnActivated()
        {
            // Only a still-pending workout is started here; a resumed one in any other state is
            // left as it is.
            if (person.data.state == Data.Person.PersonState.WorkoutPending)
            {
                equipment.StartExercise(person, false, person.data.workoutExercise);
                person.StartExercise(equipment, false, initialDuration);
            }
        }

        protected override UpdateResult OnUpdate(float dt)
        {
            var timeLeft = person.data.exerciseEndTime - DateTime.UtcNow;
            // Fires once, guarded by is30SecCalled; a task resumed with under 30 s left fires on
            // its first update.
            if (timeLeft.TotalSeconds < 30 && !is30SecCalled)
            {
                if (on30SecToFinish != null)
                    on30SecToFinish();
                is30SecCalled = true;
            }
            if (timeLeft.TotalSeconds <= 0)
            {
                EndComplete(false);
                return UpdateResult.Complete;
            }
            return UpdateResult.Running;
        }

        protected override void OnAborted()
        {
            // A running workout is ended with skip true; a pending one is cancelled on both sides.
            if (person.data.state == Data.Person.PersonState.Workout)
            {
                EndComplete(true);
            }
            else
            {
                person.CancelPendingExercise(false);
                equipment.CancelPendingExercise(exercise, false);
            }
        }

        private void EndComplete(bool skip)
        {
            person.EndExercise(false, skip);
            equipment.EndExercise(exercise, false);
        }

        private Equipment equipment;
        private TimeSpan initialDuration;
        private Exercise exercise;
        private bool is30SecCalled = false;
    }
}
