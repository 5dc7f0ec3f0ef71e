namespace Data
{
    /// <summary>
    /// A row of the capacity levels table; nothing reads its columns.
    /// </summary>
    public class CapacityLevels
    {
    }
}
