/*
 * Sends a person to a CharacterDestination by posting MoveCharacterEvent, then waits for
 * OnMoveComplete to report the result, and resends after a delay when the move fails. Prepare
 * resets the result flags and the retry timer, and SendCharacter posts the move. Both run in that
 * order on activation, on a destination change while active, and on each retry. OnUpdate only
 * reads the flags the callback sets.
 */
using Core.EventSystem;
using Data.Room;

namespace Logic.Characters.Tasks
{
    public class TaskGoto : Task
    {
        /// <summary>
        /// A negative numRetries retries without limit, because it is only decremented while above
        /// zero and only 0 stops retrying. retryDelay is in the same units as dt.
        /// </summary>
        public TaskGoto(Person person, CharacterDestination destination, bool run, int priorityDelta = 0, int numRetries = -1, float retryDelay = 1, bool noInterrupt = false)
            : base(person)
        {
            this.destination = destination;
            this.run = run;
            this.numRetries = numRetries;
            this.retryDelay = retryDelay;
            this.noInterrupt = noInterrupt;
            this.priorityDelta = priorityDelta;

            Prepare();
        }

        public void UpdateDestination (CharacterDestination destination, bool run)
        {
            // The move is reissued only if something changed and the task is active; an inactive
            // task just stores the values for OnActivated.
            if (this.destination != destination || this.run != run)
            {
                this.destination = destination;
                this.run = run;
                if (active)
                {
                    Prepare();
                    SendCharacter();
                }
            }
        }

        protected override bool isInterruptable
        {
            get
            {
                if (noInterrupt)
                    return false;
                switch (destination.mode)
                {
                    case CharacterDestination.Mode.Coordinates:
                        return true;
                    case CharacterDestination.Mode.Equipment:
                        // At equipment the walk is interruptable only with no child tasks or an
                        // interruptable first child.
                        return !hasChildren || children[0].interruptable;
                    case CharacterDestination.Mode.Zone:
                        return true;
                }
                // Any mode not listed above counts as not interruptable.
                return false;
            }
        }

        protected override void OnActivated()
        {
            Prepare();
            SendCharacter();
        }

        protected override UpdateResult OnUpdate(float dt)
        {
            if (complete)
            {
                if (!success)
                {
                    if (numRetries != 0)
                    {
                        // With retryDelay 1 and dt 0.25, four failed updates bring retryLeft to 0
                        // and the fifth resends. With numRetries 3, the fourth failure reaches the
                        // 0 branch and cancels.
                        if (retryLeft <= 0)
                        {
                            if (numRetries > 0)
                                --numRetries;
                            Prepare();
                            SendCharacter();
                        }
                        else
                        {
                            retryLeft -= dt;
                        }
                    }
                    else
                    {
                        children.Clear();
                        return UpdateResult.Canceled;
                    }
                }
                else
                {
                    return UpdateResult.Complete;
                }
            }
            return UpdateResult.Running;
        }

        /// <summary>
        /// personId is ignored; only the result is kept for OnUpdate.
        /// </summary>
        void OnMoveComplete(int personId, bool result)
        {
            complete = true;
            success = result;
        }

        void Prepare()
        {
            // Cleared before each send so that the result of an earlier move is not read as the
            // new one.
            complete = false;
            success = false;
            retryLeft = retryDelay;
        }

        void SendCharacter()
        {
            StaticEvent<MoveCharacterEvent.Delegate, Person, CharacterDestination, bool, int, System.Action<int, bool>>.Send(person, destination, run, priorityDelta, OnMoveComplete);
        }

        private CharacterDestination destination;
        private bool run;
        private int numRetries;
        private float retryDelay;
        private bool noInterrupt;
        private int priorityDelta;
        private bool complete;
        private bool success;
        private float retryLeft;
    }
}
