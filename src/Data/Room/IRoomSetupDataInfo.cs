namespace Data.Room
{
    /// <summary>
    /// A room's fixed layout: its name and type, how it expands, its starting size in cells, its
    /// block size and the most blocks it can grow to.
    /// </summary>
    public interface IRoomSetupDataInfo
    {
        string name { get; }
        RoomType roomType { get; }
        RoomExpandMode roomExpandMode { get; }
        RoomCoordinates initialSizeInCells { get; }
        int blockSize { get; }
        RoomCoordinates maxSizeInBlocks { get; }
    }
}
