namespace Data
{
    /// <summary>
    /// A row of the costumes table; nothing reads its columns.
    /// </summary>
    public class Costume
    {
    }
}
