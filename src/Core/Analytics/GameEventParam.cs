namespace Core.Analytics
{
    /// <summary>
    /// A named value sent with a game event.
    /// </summary>
    public class GameEventParam
    {
        public string name { get; private set; }
        public object value { get; private set; }

        public GameEventParam(string name, object value)
        {
            this.name = name;
            this.value = value;
        }
    }
}
