// Stand-in for UnityEngine.Purchasing.StandardPurchasingModule (Unity IAP billing), for building and running off-engine.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The store module passed to ConfigurationBuilder. Purchases answer unpaid unless a test sets
    /// payNextPurchase, which makes the next purchase request get paid (and clears it).
    /// </summary>
    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule instance;

        /// <summary>
        /// Test hook only: nothing in the game or the start sets it.
        /// </summary>
        public static bool payNextPurchase;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
                instance = new StandardPurchasingModule();
            return instance;
        }
    }
}
