namespace Logic.Serialization
{
    /// <summary>
    /// Whether SaveGame writes at all. While Disabled, scheduled saves are kept and written once
    /// saving is enabled again.
    /// </summary>
    public enum SaveGameBehaviour
    {
        Enabled,
        Disabled,
    }
}
