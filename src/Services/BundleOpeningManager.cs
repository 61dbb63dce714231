/*
 * Keeps a count for each bundle the player holds and reacts to multiplayer events. A received
 * bundle raises its count and may be opened at once; an opened bundle lowers its count and shows
 * the opening window. Init must run with the store's gifts before any event arrives or any
 * property is read, because _bundles starts out null. Subscriptions are made in the constructor
 * and dropped when the main scene signals it is about to be destroyed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Services.Network;
using Ui;
using Ui.Shop.BundleOpening;
using Services.Stats;
using Services.Network.Responses;
using Services.Network.Responses.MultiplayerService;

namespace Services
{
	public class BundleOpeningManager 
	{
		readonly NetworkService _networkService;
		readonly UiManager _uiManager;
		readonly MultiplayerService _multiplayerService;
		readonly StatService _statService;
		readonly MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;

		/// <summary>
		/// One-shot flag: the next non-gift bundle received is opened immediately, and the flag is
		/// then reset.
		/// </summary>
		public bool InstantBundleOpening = false;

		Dictionary<string, int> _bundles;

		public BundleOpeningManager( NetworkService networkService,
									 UiManager uiManager,
									 MultiplayerService multiplayerService,
									 StatService statService,
									 MainSceneIsGoingToDestroySignal mainSceneIsGoingToDestroySignal )
		{
			_statService = statService;
			_mainSceneIsGoingToDestroySignal = mainSceneIsGoingToDestroySignal;
			_networkService = networkService;
			_uiManager = uiManager;
			_multiplayerService = multiplayerService;
			ShowBundleOpener = true;
			Subscribe();
		}

		public event Action<global::Network.Responses.BundleOpeningResponse> BundleOpened = delegate { };

		public bool ShowBundleOpener { get; set; }

		public void Init( GetStoreResponse.Gift[] gifts )
		{
			// ToDictionary throws if two gifts share a bundle id.
			_bundles = gifts.ToDictionary( it => it.bundleId, it => it.amount );
		}

		void Subscribe()
		{
			_mainSceneIsGoingToDestroySignal.Listen( MainSceneIsGoingToDestroySignalListener );
			_multiplayerService.BundleOpened += OnBundleOpened;
			_multiplayerService.BundleReceived += MultiplayerServiceOnBundleReceived;
		}

		void Unsubscribe()
		{
			_mainSceneIsGoingToDestroySignal.Unlisten( MainSceneIsGoingToDestroySignalListener );
			_multiplayerService.BundleOpened -= OnBundleOpened;
			_multiplayerService.BundleReceived -= MultiplayerServiceOnBundleReceived;
		}

		void MainSceneIsGoingToDestroySignalListener()
		{
			Unsubscribe();
		}

		void MultiplayerServiceOnBundleReceived( BundleReceivedResponse bundleReceivedResponse )
		{
			if ( !_bundles.ContainsKey( bundleReceivedResponse.BundleId ) )
			{
				_bundles[bundleReceivedResponse.BundleId] = bundleReceivedResponse.Amount;
			}
			else
			{
				_bundles[bundleReceivedResponse.BundleId] += bundleReceivedResponse.Amount;
			}
			_statService.TrackBundleReceivig( bundleReceivedResponse.Amount );
			// Bundles with the id "gift" are counted and tracked but never opened automatically.
			if ( bundleReceivedResponse.BundleId == "gift" )
			{
				return;
			}
			if ( !InstantBundleOpening )
			{
				return;
			}
			InstantBundleOpening = false;
			_networkService.OpenBundle( bundleReceivedResponse.BundleId );
		}

		public void OpenBundle( string bundleId )
		{
			_networkService.OpenBundle( bundleId );
		}

		void OnBundleOpened( global::Network.Responses.BundleOpeningResponse bundleOpenedResponse )
		{
			// The indexer throws if the opened bundle was never counted. The count is lowered even
			// when the window is not shown.
			_bundles[bundleOpenedResponse.BundleOpened]--;
			_statService.TrackBundleOpening();
			// When ShowBundleOpener is false, neither the window nor the BundleOpened event fires.
			if ( !ShowBundleOpener )
			{
				return;
			}
			_uiManager.ShowWindow<BundleOpeningView>( new BundleOpeningViewOptions( bundleOpenedResponse ) );
			BundleOpened( bundleOpenedResponse );
		}

		public bool BundlesAvaliable
		{
			get
			{
				return _bundles.Any( it => it.Value > 0 );
			}
		}

		public string FirstAvaliableBundle
		{
			get
			{
				// With no match, FirstOrDefault returns a default pair, so this gives null. Among
				// bundles with stock, the one returned follows the dictionary's enumeration order.
				return _bundles.FirstOrDefault( it => it.Value > 0 ).Key;
			}
		}
	}
}
