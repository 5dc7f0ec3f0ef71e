// Stand-in for UnityEngine.Purchasing.IExtensionProvider (Unity IAP billing), for building and running off-engine.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Store-specific extras; this store has none.
    /// </summary>
    public interface IExtensionProvider
    {
    }
}
