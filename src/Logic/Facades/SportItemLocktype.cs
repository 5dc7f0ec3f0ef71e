namespace Logic.Facades
{
    /// <summary>
    /// Why a sport item is locked: not at all, until a player level, or until a timer ends.
    /// </summary>
    public enum SportItemLocktype
    {
        None,
        Level,
        Time,
    }
}
