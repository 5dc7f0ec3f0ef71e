// Stand-in for UnityEngine.Networking.DownloadHandler (Unity engine), for building and running off-engine.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Receives the body of a UnityWebRequest's response.
    /// </summary>
    public abstract class DownloadHandler : IDisposable
    {
        public byte[] data
        {
            get { return GetData(); }
        }

        /// <summary>
        /// The body read as UTF-8, or null when the handler keeps no body.
        /// </summary>
        public string text
        {
            get
            {
                byte[] bytes = GetData();
                return bytes == null ? null : Encoding.UTF8.GetString(bytes);
            }
        }

        protected virtual byte[] GetData()
        {
            return null;
        }

        /// <summary>
        /// Called once, from the request's worker thread, with the whole body.
        /// </summary>
        internal virtual void ReceiveData(byte[] bytes)
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
