/*
 * Builds view models for the other characters present in a location by joining the positions from
 * a visit-location response with the full states fetched through a loader. The constructor keys
 * the visit states by id and asks the provider for a loader over those ids. The loader handlers
 * then either build the models or cancel with a message. DoComplete pairs each visit state with
 * the fetched state of the same id, creates a view model, passes the fetched state to the stats
 * callback, then sets Result and raises Completed. With no characters it completes inside the
 * constructor, before any caller can subscribe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Map.Objects.Characters;
using Services.Network.Responses;
using UnityEngine;
using Utils;
using Utils.Network;

namespace Services.Location
{
	public class CharacterModelsFuture : IFuture<IEnumerable<ACharacterViewModel>>
	{
		public event Action<IFuture<IEnumerable<ACharacterViewModel>>> Completed = _ => { };

		public event Action<IFuture<IEnumerable<ACharacterViewModel>>> Cancelled = _ => { };

		public bool IsCompleted { get; private set; }

		public bool IsCancelled { get; private set; }

		public IEnumerable<ACharacterViewModel> Result { get; private set; }

		private readonly Func<IEnumerable<int>, UrlLoader<GetCharacterStateResponse>> _provider;
		private readonly CharacterViewModelFactory _viewModelViewModelFactory;
		private readonly Action<GetCharacterStateResponse.CharacterState> _statsHack;

		/// <summary>
		/// Keyed by the visit response's id; supplies only the coordinates.
		/// </summary>
		private Dictionary<int, VisitLocationResponse.CharacterState> _states1;
		/// <summary>
		/// Keyed by the fetched cid; supplies the items, sex and cid for each view model.
		/// </summary>
		private Dictionary<int, GetCharacterStateResponse.CharacterState> _states2;

		/// <summary>
		/// Unsubscribes first so a loader that reports more than once cannot complete or cancel
		/// this future twice.
		/// </summary>
		/// <summary>
		/// Loads the full state of the characters in the location; with none there, it completes at
		/// once.
		/// </summary>
		public CharacterModelsFuture(IEnumerable<VisitLocationResponse.CharacterState> characters,
			Func<IEnumerable<int>, UrlLoader<GetCharacterStateResponse>> provider,
			CharacterViewModelFactory viewModelViewModelFactory,
			Action<GetCharacterStateResponse.CharacterState> statsHack)
		{
			_provider = provider;
			_viewModelViewModelFactory = viewModelViewModelFactory;
			_statsHack = statsHack;
			// ToDictionary throws on duplicate ids, so each character must appear once in the
			// visit list.
			_states1 = characters.ToDictionary(x => x.id, x => x);

			if (_states1.Count == 0)
			{
				// Assigned so _states2 is never null once the future has completed.
				_states2 = new Dictionary<int, GetCharacterStateResponse.CharacterState>();
				DoComplete();
				return;
			}

			var loader = _provider(_states1.Keys);
			loader.Completed += OnLoaderCompleted;
			loader.Failed += OnLoaderFailed;
		}

		private void OnLoaderCompleted(UrlLoader<GetCharacterStateResponse> loader)
		{
			loader.Completed -= OnLoaderCompleted;
			loader.Failed -= OnLoaderFailed;

			// An error in the response is treated as a failed load, and Result stays null.
			if (loader.Response.HasError)
			{
				DoCancel(loader.Response.error.message);
				return;
			}

			_states2 = loader.Response.result.ToDictionary(x => x.cid, x => x);

			DoComplete();
		}

		private void OnLoaderFailed(UrlLoader<GetCharacterStateResponse> loader, string message)
		{
			loader.Completed -= OnLoaderCompleted;
			loader.Failed -= OnLoaderFailed;

			DoCancel($"failed to load characters data: {message}");
		}

		private void DoComplete()
		{
			List<ACharacterViewModel> characters = new List<ACharacterViewModel>();

			foreach (var pair in _states1)
			{
				var state1 = pair.Value;
				// First throws when no fetched state has this id, so every visited id must come
				// back from the loader.
				var state2 = _states2.First(x => x.Key == pair.Key).Value;

				var vm = _viewModelViewModelFactory.Create<OthersPlayerCharacterViewModel>(new CharacterViewModelFactory.VisualizationData(
					state2.wear_items,
					state2.body_items,
					new Vector2Int((int) state1.coords.x, (int) state1.coords.y),
					state2.sex == 0 ? CharacterGender.Female : CharacterGender.Male), state2.cid, null, null);
				characters.Add(vm);

				// Runs once per character, in the same order as the view models are created.
				_statsHack.Invoke(state2);
			}

			Result = characters;
			IsCompleted = true;
			Completed.Invoke(this);
		}

		private void DoCancel(string message)
		{
			Debug.LogError($"[CharacterModlesFuture] Failed to create character models: {message}");
			IsCancelled = true;
			Cancelled.Invoke(this);
		}
	}
}
