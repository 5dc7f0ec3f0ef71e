namespace Core
{
    /// <summary>
    /// The game mode; its value indexes PersistentCore.gameModesPrefabs.
    /// </summary>
    public enum GameMode
    {
        MainGame = 0,
        DemoLevel,
        AssistantsGame,
        Offline,
    }
}
