namespace Core
{
    /// <summary>
    /// Where the application is in its life: starting up, loading a game mode, or playing.
    /// </summary>
    public enum GlobalState
    {
        Startup,
        Loading,
        Game,
    }
}
