// Stand-in for UnityEngine.Networking.UploadHandlerRaw (Unity engine), for building and running off-engine.

namespace UnityEngine.Networking
{
    /// <summary>
    /// Sends the given bytes as they are.
    /// </summary>
    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }
}
