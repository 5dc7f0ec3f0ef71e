using System;

namespace Core.Network.Core
{
    /// <summary>
    /// Times that tie a local save file to its copy on the server. All are UTC. An upload fills
    /// the first four; a download also fills the two download times (DateTime.MinValue otherwise).
    /// </summary>
    public class NetworkFileTimeStamps
    {
        public string profileId { get; private set; }
        /// <summary>
        /// Last write time of the local file when it was uploaded or written from the download.
        /// </summary>
        public DateTime fileTime { get; private set; }
        /// <summary>
        /// Server clock when the server stored the save.
        /// </summary>
        public DateTime serverSaveTime { get; private set; }
        /// <summary>
        /// Clock of the uploading device when it sent the save.
        /// </summary>
        public DateTime clientSaveTime { get; private set; }
        /// <summary>
        /// Server clock (its "Date" header) when the save was downloaded.
        /// </summary>
        public DateTime serverDownloadTime { get; private set; }
        /// <summary>
        /// This device's clock when the downloaded save was written.
        /// </summary>
        public DateTime localDownloadTime { get; private set; }

        public NetworkFileTimeStamps(string profileId, DateTime fileTime, DateTime serverSaveTime, DateTime clientSaveTime)
            : this(profileId, fileTime, serverSaveTime, clientSaveTime, DateTime.MinValue, DateTime.MinValue)
        {
        }

        public NetworkFileTimeStamps(string profileId, DateTime fileTime, DateTime serverSaveTime, DateTime clientSaveTime, DateTime serverDownloadTime, DateTime localDownloadTime)
        {
            this.profileId = profileId;
            this.fileTime = fileTime;
            this.serverSaveTime = serverSaveTime;
            this.clientSaveTime = clientSaveTime;
            this.serverDownloadTime = serverDownloadTime;
            this.localDownloadTime = localDownloadTime;
        }
    }
}
