namespace View.UI.OverheadUI
{
    /// <summary>
    /// What an overhead icon belongs to.
    /// </summary>
    public enum OverheadTypes
    {
        Default,
        Storage,
        LaneQuest,
    }
}
