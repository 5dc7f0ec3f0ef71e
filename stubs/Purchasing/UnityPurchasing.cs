// Stand-in for UnityEngine.Purchasing.UnityPurchasing (Unity IAP billing), for building and running off-engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Starts the billing service. On the next frame the listener hears OnInitialized with one
    /// available product per product added to the builder (OnInitializeFailed when there are none).
    /// </summary>
    public static class UnityPurchasing
    {
        private static GameObject driverObject;
        private static readonly Queue<KeyValuePair<int, Action>> pending = new Queue<KeyValuePair<int, Action>>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Product[] products = builder.products.ToArray();
            Later(() =>
            {
                if (products.Length == 0)
                {
                    Debug.Log("Unity IAP: no products to offer.");
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                Debug.Log("Unity IAP: store ready with " + products.Length + " products.");
                listener.OnInitialized(new StandInStore(listener, products), new StandInStore.Extensions());
            });
        }

        /// <summary>
        /// Runs the action on the next frame, on the main thread.
        /// </summary>
        internal static void Later(Action action)
        {
            if (driverObject == null)
            {
                driverObject = new GameObject("~UnityPurchasing");
                Object.DontDestroyOnLoad(driverObject);
                driverObject.AddComponent<Driver>();
            }
            pending.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        /// <summary>
        /// The hidden object's component: runs the answers queued in earlier frames.
        /// </summary>
        private sealed class Driver : MonoBehaviour
        {
            private void Update()
            {
                while (pending.Count > 0 && pending.Peek().Key < Time.frameCount)
                    pending.Dequeue().Value();
            }
        }
    }
}
