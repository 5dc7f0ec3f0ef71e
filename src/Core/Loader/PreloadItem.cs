using System;

namespace Core.Loader
{
    /// <summary>
    /// Something PersistentCore loads in the background while the game starts: a resource or a
    /// scene, by path.
    /// </summary>
    [Serializable]
    public class PreloadItem
    {
        public enum ItemType
        {
            Resource,
            Scene,
        }

        public ItemType itemType;
        public string resourcePath;

        /// <summary>
        /// The game does not start before this item is loaded.
        /// </summary>
        public bool delayStartupUntilLoaded;

        /// <summary>
        /// The loaded asset is meant to stay in memory after startup.
        /// </summary>
        public bool keepLoaded;

        /// <summary>
        /// The load is not queued before every item ahead of it in the list is loaded.
        /// </summary>
        public bool waitForPrevious;

        public PreloadItem(ItemType itemType, string resourcePath, bool delayStartupUntilLoaded, bool keepLoaded, bool waitForPrevious)
        {
            this.itemType = itemType;
            this.resourcePath = resourcePath;
            this.delayStartupUntilLoaded = delayStartupUntilLoaded;
            this.keepLoaded = keepLoaded;
            this.waitForPrevious = waitForPrevious;
        }
    }
}
