namespace Core
{
    /// <summary>
    /// Where a demo level (a friend's club) comes from: a downloaded save file or a bundled level.
    /// </summary>
    public enum DemoLevelSource
    {
        FromFile,
        FromResource,
    }
}
