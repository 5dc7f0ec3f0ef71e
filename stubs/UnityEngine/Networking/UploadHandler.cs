// Stand-in for UnityEngine.Networking.UploadHandler (Unity engine), for building and running off-engine.
using System;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Supplies the body of a UnityWebRequest and its content type.
    /// </summary>
    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }

        /// <summary>
        /// Content-Type sent with the body; null means "application/octet-stream".
        /// </summary>
        public string contentType { get; set; }

        public virtual void Dispose()
        {
        }
    }
}
