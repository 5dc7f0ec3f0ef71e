namespace View.Rooms
{
    /// <summary>
    /// Whether a room can grow now: not at all, yes, waiting for its unlock timer, or the timer has
    /// run out and the unlock can be completed.
    /// </summary>
    public enum ExpandAvailabilityState
    {
        None,
        ExpandAvailable,
        ExpandPending,
        ExpandComplete,
    }
}
