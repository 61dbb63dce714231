/*
 * Adapts Unity IAP's store callbacks into C# events, forwarding initialization success or failure,
 * each processed purchase and each failed purchase unchanged to subscribers such as StoreService.
 */
using System;
using Services.Stats;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Services.Payment
{
	public class StoreListener : IStoreListener
	{
		/// <summary>
		/// Each event starts with an empty handler, so raising it with no subscribers does not
		/// throw.
		/// </summary>
		public event Action<IStoreController> InitCompleted = (controller) => { };
		public event Action<InitializationFailureReason> InitFailed = (reason) => { };
		public event Action<PurchaseEventArgs> PurchaseProcessed = (args) => { };
		public event Action<Product, PurchaseFailureReason> PurchaseFailed = (a, b) => { };

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			InitCompleted(controller);
		}

		public void OnInitializeFailed(InitializationFailureReason reason)
		{
			InitFailed(reason);
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			PurchaseProcessed(args);
			// Pending leaves the transaction open until ConfirmPendingPurchase is called;
			// StoreService does that only after the server accepts the receipt.
			return PurchaseProcessingResult.Pending;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			PurchaseFailed(product, reason);
		}
	}
}
