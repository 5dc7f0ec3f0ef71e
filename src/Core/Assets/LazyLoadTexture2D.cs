using System;
using UnityEngine;

namespace Core.Assets
{
    /// <summary>
    /// A texture named by its Resources path, loaded on first use rather than with the asset that
    /// lists it.
    /// </summary>
    [Serializable]
    public class LazyLoadTexture2D
    {
        public string resourcePath;

        public Texture2D texture
        {
            get
            {
                if (loaded == null && !string.IsNullOrEmpty(resourcePath))
                {
                    loaded = Resources.Load<Texture2D>(resourcePath);
                }
                return loaded;
            }
        }

        [NonSerialized]
        Texture2D loaded;
    }
}
