using System;

namespace Core.Assets
{
    /// <summary>
    /// A texture named by its Resources path rather than held by the asset that lists it.
    /// </summary>
    [Serializable]
    public class LazyLoadTexture2D
    {
        public string resourcePath;
    }
}
