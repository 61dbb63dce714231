/*
 * When the character's initial state shows it was in a dance battle, asks the server to reset that
 * battle and applies the result to the shared init data. That result is a new location, a rating
 * change and a flag. It ends through InvokeCompleted or InvokeFailed, and failures set ErrorInfo
 * first.
 */
using Installers;
using UnityEngine;
using Utils.Network;
using Services.Network;
using Services.Network.Responses;
using Utils.Task;
using Zenject;
using Debug = UnityEngine.Debug;
using Task = Utils.Task.InitializeTask;

namespace Initialization
{
	/// <summary>
	/// This task reset Dance fails if character was in dance when game was closed.
	/// If Character on dance drop game to map where at openning.
	/// </summary>
	public class ResetDanceSessionTask : Task
	{
		[Inject]
		private ZeroSceneInitQueueData _zeroSceneInitQueueData;
		
		[Inject]
		private INetworkService _networkService;
		
		protected override void OnStart()
		{
			// A character that was not in a battle finishes the task at once, with no request
			// sent.
			if (!_zeroSceneInitQueueData.CharacterInitialState.in_dance_battle)
			{
				InvokeCompleted();
				return;
			}
			
			var loader = _networkService.ResetDanceBattle();
			loader.Completed += UrlLoaderOnCompleted;
			loader.Failed += LoaderOnFailed;
		}

		private void LoaderOnFailed(UrlLoader<DanceBattleResetResponse> urlLoader, string s)
		{
			urlLoader.Completed -= UrlLoaderOnCompleted;
			urlLoader.Failed -= LoaderOnFailed;
			ErrorInfo = new InitializeErrorInfo(s);
			
			Debug.LogError(s);
			InvokeFailed();
		}

		private void UrlLoaderOnCompleted(UrlLoader<DanceBattleResetResponse> loader)
		{
			// Listeners are removed before the error check, so both branches leave the loader
			// unsubscribed.
			loader.Completed -= UrlLoaderOnCompleted;
			loader.Failed -= LoaderOnFailed;
			
			if (loader.Response.HasError)
			{
                ErrorInfo = new InitializeErrorInfo(loader.Response.error.ToString());
				
				Debug.LogError(loader.Response.error);
				InvokeFailed();
				return;
			}

			_zeroSceneInitQueueData.DanceSessionDropped = true;
			
			// The character's starting location is replaced with the location the server returned
			// from the reset.
			_zeroSceneInitQueueData.CharacterInitialState.CharacterLocation = new global::Network.Responses.GetMyCharacterStateResponse.CharacterLocation()
			{
				InstanceId = loader.Response.result.LocationId,
				Type = loader.Response.result.LocationType
			};
			
			// The server's rating change is added and the sum is not allowed below zero. For
			// example, a rating of 5 with a change of -8 gives -3, which is set to 0.
			_zeroSceneInitQueueData.CharacterInitialState.dance_rating += loader.Response.result.Rating;
			if (_zeroSceneInitQueueData.CharacterInitialState.dance_rating < 0)
			{
				_zeroSceneInitQueueData.CharacterInitialState.dance_rating = 0;
			}
			
			// The raw server change is stored, not the clamped amount, so in the example above
			// this stays -8.
			_zeroSceneInitQueueData.RatingReduced = loader.Response.result.Rating;
			
			InvokeCompleted();
		}
	}
}
