// Stand-in for UnityEngine.Networking.DownloadHandlerBuffer (Unity engine), for building and running off-engine.

namespace UnityEngine.Networking
{
    /// <summary>
    /// Keeps the response body in memory.
    /// </summary>
    public class DownloadHandlerBuffer : DownloadHandler
    {
        private byte[] received;

        protected override byte[] GetData()
        {
            return received;
        }

        internal override void ReceiveData(byte[] bytes)
        {
            received = bytes;
        }
    }
}
