using UnityEngine;

namespace Core.Network.Core
{
    /// <summary>
    /// Where NetworkCore finds its boot record, and the client version it reports. The boot record
    /// is fetched from "{bootHost}{bootHostURLPath}/bootrecord-{clientVersion}.json" and names the
    /// game server that every other call goes to.
    /// </summary>
    public class NetworkCoreSettings : ScriptableObject
    {
        [Tooltip("Scheme, host and port of the boot record server, e.g. 'http://127.0.0.1:5080'.")]
        public string bootHost;

        [Tooltip("Path under the boot host that holds the boot records, e.g. '/boot' (may be empty).")]
        public string bootHostURLPath;

        [Tooltip("Version of this client; the boot record names the one version the server expects.")]
        public int clientVersion = 1;
    }
}
