/*
 * Wraps two soft-currency server calls, a price lookup and a purchase, and turns their
 * asynchronous results into four events. GetSoftCurrencyPrice and BuySoftCurrency ask the injected
 * network service for a loader and subscribe a pair of private handlers to its Completed and
 * Failed events. Whichever handler runs first detaches both, logs any error, and raises either the
 * success event or the matching error event. A response that arrives but carries an error is
 * reported through the error event, the same way as a transport failure. The service keeps no
 * per-request state, so each request is tied only to its own loader.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Services.Network;
using Services.Network.Responses;
using UnityEngine;
using Utils.Network;
using Zenject;

namespace Services
{
	public class MoneyExchangeService
	{
		/// <summary>
		/// Filled by Zenject field injection, so it is null until the container has injected this
		/// instance; both public methods read it.
		/// </summary>
		[Inject]
		private readonly INetworkService _networkService;
		/// <summary>
		/// The backing delegates start as empty lambdas rather than null, so the handlers below can
		/// invoke them with no null check even when nobody has subscribed. The initial lambda is
		/// never handed out, so removing subscribers leaves it in place.
		/// </summary>
		private Action<int> _softPriceReceived = (int a) => { };
		private Action _softCurrencyObtained = () => { };
		private Action<string> _priceReceivingError = (string a) => { };
		private Action<string> _buySoftCurrencyError = (string a) => { };

		public event Action<int> SoftPriceReceived
		{
			[CompilerGenerated]
			add
			{
				// Lock-free add: take a snapshot, combine the new handler onto it, and publish the
				// result only if the field still holds that snapshot. If another thread changed
				// the field in the meantime, CompareExchange returns the newer value and the loop
				// retries with it, so concurrent subscriptions are not lost.
				var action = this._softPriceReceived;
				Action<int> action2;
				do
				{
					action2 = action;
					var value2 = (Action<int>) Delegate.Combine(action2, value);
					action = Interlocked.CompareExchange(ref this._softPriceReceived, value2, action2);
				} while (action != action2);
			}
			[CompilerGenerated]
			remove
			{
				// Same retry loop as add, but with Delegate.Remove; removing a handler that was
				// never added leaves the list unchanged, and the loop ends after one pass.
				var action = this._softPriceReceived;
				Action<int> action2;
				do
				{
					action2 = action;
					var value2 = (Action<int>) Delegate.Remove(action2, value);
					action = Interlocked.CompareExchange(ref this._softPriceReceived, value2, action2);
				} while (action != action2);
			}
		}

		/// <summary>
		/// Same compare-and-swap accessors as SoftPriceReceived, for the parameterless
		/// purchase-success event.
		/// </summary>
		public event Action SoftCurrencyObtained
		{
			[CompilerGenerated]
			add
			{
				var action = this._softCurrencyObtained;
				Action action2;
				do
				{
					action2 = action;
					Action value2 = (Action) Delegate.Combine(action2, value);
					action = Interlocked.CompareExchange(ref this._softCurrencyObtained, value2, action2);
				} while (action != action2);
			}
			[CompilerGenerated]
			remove
			{
				var action = this._softCurrencyObtained;
				Action action2;
				do
				{
					action2 = action;
					var value2 = (Action) Delegate.Remove(action2, value);
					action = Interlocked.CompareExchange(ref this._softCurrencyObtained, value2, action2);
				} while (action != action2);
			}
		}

		/// <summary>
		/// Raised with a message when a price request fails in transport or returns an error.
		/// </summary>
		public event Action<string> PriceReceivingError
		{
			[CompilerGenerated]
			add
			{
				var action = this._priceReceivingError;
				Action<string> action2;
				do
				{
					action2 = action;
					var value2 = (Action<string>) Delegate.Combine(action2, value);
					action = Interlocked.CompareExchange(ref this._priceReceivingError, value2, action2);
				} while (action != action2);
			}
			[CompilerGenerated]
			remove
			{
				var action = this._priceReceivingError;
				Action<string> action2;
				do
				{
					action2 = action;
					var value2 = (Action<string>) Delegate.Remove(action2, value);
					action = Interlocked.CompareExchange(ref this._priceReceivingError, value2, action2);
				} while (action != action2);
			}
		}

		/// <summary>
		/// Raised with a message when a purchase fails in transport or returns an error.
		/// </summary>
		public event Action<string> BuySoftCurrencyError
		{
			[CompilerGenerated]
			add
			{
				var action = this._buySoftCurrencyError;
				Action<string> action2;
				do
				{
					action2 = action;
					var value2 = (Action<string>) Delegate.Combine(action2, value);
					action = Interlocked.CompareExchange(ref this._buySoftCurrencyError, value2, action2);
				} while (action != action2);
			}
			[CompilerGenerated]
			remove
			{
				var action = this._buySoftCurrencyError;
				Action<string> action2;
				do
				{
					action2 = action;
					var value2 = (Action<string>) Delegate.Remove(action2, value);
					action = Interlocked.CompareExchange(ref this._buySoftCurrencyError, value2, action2);
				} while (action != action2);
			}
		}

		/// <summary>
		/// Starts a price request for amount; the result comes later through SoftPriceReceived or
		/// PriceReceivingError.
		/// </summary>
		public void GetSoftCurrencyPrice(int amount)
		{
			var urlLoader = _networkService.GetSoftCurrencyPrice(amount);
			urlLoader.Completed += GetPriceOnCompleted;
			urlLoader.Failed += GetPriceOnFailed;
		}

		/// <summary>
		/// Starts a purchase of amount soft currency; success is reported by SoftCurrencyObtained,
		/// and any failure by BuySoftCurrencyError with a message.
		/// </summary>
		public void BuySoftCurrency(int amount)
		{
			var urlLoader = _networkService.BuySoftCurrency(amount);
			urlLoader.Completed += GetSoftCurrencyCompleted;
			urlLoader.Failed += GetSoftCurrencyFailed;
		}

		private void GetPriceOnFailed(UrlLoader<SoftCurrencyPriceResponse> urlLoader, string s)
		{
			// Both handlers are detached before anything else, so this loader no longer references
			// the service and cannot reach it again.
			urlLoader.Completed -= GetPriceOnCompleted;
			urlLoader.Failed -= GetPriceOnFailed;
			Debug.LogErrorFormat("Error trying to get soft currency price {0}", s);
			_priceReceivingError(s);
		}

		private void GetPriceOnCompleted(UrlLoader<SoftCurrencyPriceResponse> urlLoader)
		{
			urlLoader.Completed -= GetPriceOnCompleted;
			urlLoader.Failed -= GetPriceOnFailed;
			// A completed transport can still carry a server error; then the error message is
			// forwarded and the success event is skipped.
			if (urlLoader.Response.HasError)
			{
				Debug.LogErrorFormat("Error trying to get soft currency price {0}", urlLoader.Response.error.message);
				_priceReceivingError(urlLoader.Response.error.message);
				return;
			}

			// Forwards only result.amount; for example, a response whose result.amount is 250
			// raises SoftPriceReceived(250).
			_softPriceReceived(urlLoader.Response.result.amount);
		}

		private void GetSoftCurrencyFailed(UrlLoader<OkResponse> urlLoader, string s)
		{
			// Mirrors GetPriceOnFailed for the purchase loader: detach both handlers, log, then
			// raise the purchase error.
			urlLoader.Completed -= GetSoftCurrencyCompleted;
			urlLoader.Failed -= GetSoftCurrencyFailed;
			Debug.LogErrorFormat("Error trying to get soft currency {0}", s);
			_buySoftCurrencyError(s);
		}

		private void GetSoftCurrencyCompleted(UrlLoader<OkResponse> urlLoader)
		{
			urlLoader.Completed -= GetSoftCurrencyCompleted;
			urlLoader.Failed -= GetSoftCurrencyFailed;
			// A server-side error in an otherwise completed purchase goes to BuySoftCurrencyError,
			// not to the success event.
			if (urlLoader.Response.HasError)
			{
				Debug.LogErrorFormat("Error trying to get soft currency {0}", urlLoader.Response.error.message);
				_buySoftCurrencyError(urlLoader.Response.error.message);
				return;
			}

			_softCurrencyObtained();
		}
	}
}
