/*
 * Asks the server for the current time and passes it to the server-synced time provider, as one
 * step of an asynchronous task sequence. Start sends the request. A good reply syncs the clock and
 * raises Completed. A transport failure or an error in the reply logs the error and ends in
 * Cancel.
 */
using System;
using UnityEngine;
using Utils.Task;
using Utils.Time;
using Utils.Network;
using Services.Network;
using Services.Network.Responses;
using Zenject;

namespace Initialization.Network
{
	public sealed class SynchronizeTimeTask : IAsyncTask
	{
		[Inject]
		private NetworkService _network;

		[Inject]
		private ServerSyncedTimeProvider _timeProvider;

		/// <summary>
		/// Both events start with an empty delegate, so they can be raised without a null check.
		/// </summary>
		public event Action<IAsyncTask> Completed = delegate { };
		public event Action<IAsyncTask> Cancelled = delegate { };
		public bool IsCompleted { get; private set; }
		public bool IsCancelled { get; private set; }

		public void Start()
		{
			Debug.Log("SynchronizeTimeTask started");
			var timeLoader = _network.GetTime();
			timeLoader.Completed += OnTimeCompleted;
			timeLoader.Failed += OnTimeFailed;
		}

		private void OnTimeCompleted(UrlLoader<GetTimeResponse> loader)
		{
			var response = loader.Response;
			if (response.HasError)
			{
				// An error inside a delivered reply is treated the same as a failed request.
				OnTimeFailed(loader, response.error.message);
				return;
			}
			
			loader.Completed -= OnTimeCompleted;
			loader.Failed -= OnTimeFailed;
			
			_timeProvider.Sync(response.result.Time);
			
			IsCompleted = true;
			Completed(this);
		}

		private void OnTimeFailed(UrlLoader<GetTimeResponse> loader, string error)
		{
			loader.Completed -= OnTimeCompleted;
			loader.Failed -= OnTimeFailed;
			
			Debug.LogErrorFormat("SynchronizeTimeTask error: {0}", error);
			Cancel();
		}

		public void Cancel()
		{
			Debug.LogWarning("SynchronizeTimeTask cancelled");
			IsCancelled = true;
			Cancelled(this);
		}
	}
}
