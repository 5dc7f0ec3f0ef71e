/*
 * Declares the callback signatures for purchases: one takes a product and store ID and returns a
 * bool, the other reports a product's failure reason.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Core.Network;

namespace Core.IAP
{
	public delegate bool ProcessPurchaseEvent(Product product, string storeID);
	public delegate void PurchaseFailedEvent(Product product, UnityEngine.Purchasing.PurchaseFailureReason failureReason);
}
