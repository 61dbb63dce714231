/*
 * Runs real-money purchases through Unity IAP and confirms each one only after the game server has
 * checked its receipt. Init must run first: it stores the controller, hooks the listener's
 * purchase events and sets Available, without which Purchase throws and Products is null. A
 * processed purchase is tracked in stats and Facebook, and its receipt is sent through
 * NetworkService. The returned loader is kept as the key to the product until the submit completes
 * or fails.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Services.Network;
using Services.Network.Responses;
using Services.Payment;
using Services.Social.Facebook;
using Services.Stats;
using UnityEngine;
using UnityEngine.Purchasing;
using Utils.Network;
using Zenject;

namespace Services.Store
{
	public class StoreService
	{
		[Inject] private NetworkService _network;
		[Inject] private StatService _statService;
		[Inject] private FacebookService _facebookService;

		public bool Available { get; private set; }
		public ProductCollection Products { get { return !Available ? null : _storeController.products; } }

		private StoreListener _storeListener;
		private IStoreController _storeController;
		/// <summary>
		/// Maps each in-flight receipt submission to the product it belongs to; the entry is
		/// removed when its loader completes or fails.
		/// </summary>
		private Dictionary<UrlLoader<OkResponse>, Product> _pendingPurchases;

		public void Init(StoreListener storeListener, IStoreController storeController)
		{
			_storeListener = storeListener;
			_storeController = storeController;
			_pendingPurchases = new Dictionary<UrlLoader<OkResponse>, Product>();
			_storeListener.PurchaseProcessed += OnPurchaseProcessed;
			_storeListener.PurchaseFailed += OnPurchaseFailed;
			Available = true;
		}

		public void Purchase(string productId)
		{
			if (!Available)
				throw new Exception("Store unavailable");
			_storeController.InitiatePurchase(productId);
		}

		private void OnPurchaseProcessed(PurchaseEventArgs args)
		{
			Debug.Log(string.Format("[StoreService] Purchase of {0} processed", args.purchasedProduct.definition.id));
			Product product = args.purchasedProduct;
			// The product receipt is JSON whose Store, TransactionID and Payload fields are read
			// into UnityReceipt and sent to the server.
			UnityReceipt receipt = JsonConvert.DeserializeObject<UnityReceipt>(product.receipt);
			_statService.TrackRealPurchase(product, Cart.Shop, "hard");

			_facebookService.LogPurchaise((float)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.definition.id);

			UrlLoader<OkResponse> loader = _network.SubmitReceipt(receipt.Store, receipt.TransactionId, receipt.Payload);
			loader.Completed += OnSubmitReceiptCompleted;
			loader.Failed += OnSubmitReceiptFailed;
			_pendingPurchases.Add(loader, product);
		}

		private void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			Debug.LogError(string.Format("[StoreService] Purchase of {0} failed: {1}", product.definition.id, reason));
		}

		private void OnSubmitReceiptCompleted(UrlLoader<OkResponse> loader)
		{
			// Handlers are detached first so this loader cannot call back into the service again.
			loader.Completed -= OnSubmitReceiptCompleted;
			loader.Failed -= OnSubmitReceiptFailed;
			if(!_pendingPurchases.ContainsKey(loader))
				throw new Exception("No pending product found");
			Product product = _pendingPurchases[loader];
			_pendingPurchases.Remove(loader);
			if(!product.hasReceipt || string.IsNullOrEmpty(product.transactionID))
				throw new Exception(string.Format("No pending transaction for product '{0}'", product.definition.id));

			Debug.Log(string.Format("[StoreService] Got receipt submit response for productId '{0}', orderId '{1}'", product.definition.id, product.transactionID));
			OkResponse response = loader.Response;
			// Three outcomes are accepted: a result with Ok, an error with code 0 (treated as a
			// duplicate submission), or an error with any other code; a result without Ok throws.
			if(!response.HasError && !response.result.Ok)
				throw new Exception("Unexptected receipt validation response");
			if(response.HasError && response.error.code != 0) // catch NO_ERROR
			{
				// A nonzero error code returns without confirming, so the store keeps the purchase
				// pending.
				Debug.LogError(string.Format("[StoreService] Receipt validation failed: {0}", response.error.message));
				return;
			}
			if(!response.HasError && response.result.Ok)
				Debug.Log("[StoreService] Receipt submit successfull, confirming purchase");
			if (response.HasError && response.error.code == 0) // catch NO_ERROR
				Debug.Log("[StoreService] Receipt submit duplicate, confirming purchase");
		    string transactionID = product.transactionID;
			// Reached only for an Ok result or error code 0; confirming tells Unity IAP the
			// purchase is finished.
			_storeController.ConfirmPendingPurchase(product);
			Debug.Log(string.Format("[StoreService] Confirmed purchase for productId: '{0}', orderId: '{1}'", product.definition.id, transactionID));
		}

		private void OnSubmitReceiptFailed(UrlLoader<OkResponse> loader, string message)
		{
			loader.Completed -= OnSubmitReceiptCompleted;
			loader.Failed -= OnSubmitReceiptFailed;
			// On a transport failure the purchase is left unconfirmed and only logged.
			Product product = _pendingPurchases[loader];
			_pendingPurchases.Remove(loader);
			Debug.LogError(string.Format("[StoreService] Failed to submit receipt for {0}: {1}", product.definition.id, message));
		}
	}

	/// <summary>
	/// JSON shape of a Unity IAP receipt; only the three fields passed to SubmitReceipt are read.
	/// </summary>
	class UnityReceipt
	{
		[JsonProperty("Store")] public string Store;
		[JsonProperty("TransactionID")] public string TransactionId;
		[JsonProperty("Payload")] public string Payload;
	}
}
