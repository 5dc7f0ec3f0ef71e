/*
 * Defines room expand modes and room types, with Unused set to -1.
 */
namespace Data.Room
{
    public enum RoomExpandMode
    {
        Fixed,
        Linear,
        BlockGrid,
        SideBySide,
    }

    public enum RoomType
    {
        Club = 0,
        SportClub = 1,
        Unused = -1,
    }
}
