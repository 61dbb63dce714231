/*
 * Rebuilds a service's state after a multiplayer reconnect. Injection subscribes to the reconnect
 * event and to the main-scene destroy signal, and that signal drops both subscriptions. Once a
 * subclass has called Init, each reconnect runs Uninit, then creates a fresh T, injects it from
 * the container and starts it. Completion raises Reinited, while failure only logs, and both
 * outcomes detach the handlers from the task.
 */
using System;
using Services.Network;
using UnityEngine;
using Utils.Task;
using Zenject;

namespace Services
{
	public abstract class AReinitableService<T> where T : IInitializeTask<InitializeErrorInfo>, new()
	{
		[Inject]
		private MultiplayerService _multiplayerService;
		public event Action Reinited = () => { };
		[Inject]
		private DiContainer _diContainer;
		[Inject]
		private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;
		private bool _isInited;

		[Inject]
		private void OnPostInject()
		{
			Subscribe();
		}

		private void Subscribe()
		{
			_mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
			_multiplayerService.Reconnected += OnReconnected;
		}

		private void Unsubscribe()
		{
			_mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
			_multiplayerService.Reconnected -= OnReconnected;
		}

		private void MainSceneIsGoingToDestroySignalListener()
		{
			Unsubscribe();
		}

		private void OnReconnected()
		{
			// Reconnects before Init are ignored, so Uninit never runs on a service that has not
			// set itself up.
			if (!_isInited)
			{
				return;
			}
			Uninit();
			var task = new T();
			_diContainer.Inject(task);
			task.Failed += OnTaskFailed;
			task.Completed += TaskOnCompleted;
			task.Start();
		}

		protected abstract void Uninit();

		private void TaskOnCompleted(IInitializeTask<InitializeErrorInfo> asyncTask)
		{
			asyncTask.Failed -= OnTaskFailed;
			asyncTask.Completed -= TaskOnCompleted;
			Reinited();
		}

		private void OnTaskFailed(IInitializeTask<InitializeErrorInfo> asyncTask)
		{
			asyncTask.Failed -= OnTaskFailed;
			asyncTask.Completed -= TaskOnCompleted;
			Debug.LogError("Failed to reinit service");
		}

		protected void Init()
		{
			_isInited = true;
		}
	}
}
