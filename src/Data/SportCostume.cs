namespace Data
{
    /// <summary>
    /// A row of the sport costumes table; nothing reads its columns.
    /// </summary>
    public class SportCostume
    {
    }
}
