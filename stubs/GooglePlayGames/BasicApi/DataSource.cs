namespace GooglePlayGames.BasicApi {
    /// <summary>
    /// Whether to consult the cache, the network first or only to read the cache.
    /// </summary>
    public enum DataSource {
        /// <summary>
        /// Read resource from cached, or fetch it from the network if enabled.
        /// </summary>
        ReadCacheOrNetwork,

        /// <summary>
        /// Do not do any caching operations; read directly from network.
        /// </summary>
        ReadNetworkOnly
    };
}
