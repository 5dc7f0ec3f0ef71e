namespace Core.Network.Core
{
    /// <summary>
    /// The boot record: the client version the server expects, the server's own version, the base
    /// URL of the game server for every API call, and whether the server is under maintenance.
    /// </summary>
    public class NetworkBootData
    {
        public int clientVersion;
        public string serverVersion;
        public string gameServer;
        public bool maintenance;
    }
}
