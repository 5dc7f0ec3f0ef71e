namespace Logic.Serialization
{
    /// <summary>
    /// How soon a scheduled save is written: in this frame's SaveGame.TrySave, or a few seconds
    /// later so that a burst of small changes is written once.
    /// </summary>
    public enum ScheduledSaveType
    {
        SaveOnThisFrame,
        SaveSoon,
    }
}
