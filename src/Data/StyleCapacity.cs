namespace Data
{
    /// <summary>
    /// One style level of the club: the style points it needs and how many visitors it lets in.
    /// </summary>
    public class StyleCapacity
    {
        public int level;
        public int stylePoints;
        public int capacity;
    }
}
