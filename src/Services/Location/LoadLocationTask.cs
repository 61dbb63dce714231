/*
 * Loads a location and fills the map with it. Start builds a LocationContentFuture from the
 * visit-location loader, a network fetch of character states and the factories, injects it through
 * the container, optionally shows a splash driven by a monitor, then waits for it. On completion
 * the map is cleared, resources are pruned, the obstacle map is sized, and the player's own
 * character is placed at the respawn with the camera on it. A coroutine then adds the other
 * characters, static objects and floors over several frames and only then raises Completed.
 * Cancel, or a cancelled future, detaches the handlers and raises Cancelled. The [Inject] fields
 * must be filled before Start runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Isometric;
using Map;
using Map.Obstacles;
using Map.Objects.Characters;
using Map.Objects.Static;
using Services.Network;
using Services.Network.Responses;
using Services.Resource;
using Ui;
using Ui.LoadingScreen;
using UnityEngine;
using Utils;
using Utils.Monitoring;
using Utils.Network;
using Utils.Task;
using Zenject;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using WaitForEndOfFrame = UnityEngine.WaitForEndOfFrame;

namespace Services.Location
{
	public sealed class LoadLocationTask : IAsyncTask
	{
		public event Action<IAsyncTask> Cancelled = task => { };
		public event Action<IAsyncTask> Completed = task => { };

		public bool IsCancelled { get; private set; }
		public bool IsCompleted { get; private set; }

		/// <summary>
		/// Passed to LocationDataFuture, which uses it to create the loader for the visit request.
		/// </summary>
		private readonly Func<UrlLoader<VisitLocationResponse>> _provider;
		private readonly bool _showSplash;

		[Inject] private NetworkService _network;
		[Inject] private MapModel _mapModel;
		[Inject] private ObstacleMapModel _obstacleMapModel;
		[Inject] private StaticObjectModel.Factory _staticObjectModelFactory;
		[Inject] private CharacterViewModelFactory _characterViewModelViewModelModelFactory;
		[Inject] private CharacterStateService _characterStateService;
		[Inject] private CharacterStatsService _characterStatsService;
		[Inject] private IsometricCameraComponent _camera;
		[Inject] private DefaultMonoBehaviour _coroutineHolder;
		[Inject] private UiManager _uiManager;
		[Inject] private DiContainer _diContainer;
		[Inject] private ResourcesService _resources;
		[Inject] private ISplashScreenService _splashScreenService;

		public LoadLocationTask(Func<UrlLoader<VisitLocationResponse>> provider, bool showSplash = true)
		{
			_provider = provider;
			_showSplash = showSplash;
		}

		/// <summary>
		/// Held only while the content is loading; each exit path sets it back to null after
		/// detaching the handlers.
		/// </summary>
		private IFuture<LocationContentFuture.LocationContent> _future;

		public void Start()
		{
			Debug.Log("[LoadLocationTask] Started");

			_future = new LocationContentFuture(
				new LocationDataFuture(_provider),
				ids => _network.GetCharacterStates(ids.ToArray()),
				_staticObjectModelFactory,
				_characterViewModelViewModelModelFactory,
				_characterStateService.CharacterId,
				state => { _characterStatsService.AddCharacter(state); }
			);

			_diContainer.Inject(_future);

			if (_showSplash)
			{
				// The three children track the content load, the adding of static objects and the
				// adding of characters to the map model.
				var multiMonitor = new MultiMonitor(null);
				multiMonitor.AddChild(1, new LocationContentLoadMonitor(_future));
				multiMonitor.AddChild(5, new StaticObjectsAddMonitor(_future, _mapModel));
				multiMonitor.AddChild(6, new CharacterAddMonitor(_future, _mapModel));
				multiMonitor.Start();
				
				_splashScreenService.ShowSplash(multiMonitor);
			}

			_future.Completed += OnFutureCompleted;
			_future.Cancelled += OnFutureCancelled;
		}

		public void Cancel()
		{
			Debug.LogError("[LoadLocationTask] Cancelled");

			// _future is null before Start and after the future finishes, so in those cases only
			// the flag and the Cancelled event take effect.
			if (_future != null)
			{
				_future.Completed -= OnFutureCompleted;
				_future.Cancelled -= OnFutureCancelled;
				_future = null;
			}

			IsCancelled = true;
			Cancelled.Invoke(this);
		}

		private void OnFutureCompleted(IFuture<LocationContentFuture.LocationContent> future)
		{
			// Detaches through the field, which holds the same object as the argument.
			_future.Completed -= OnFutureCompleted;
			_future.Cancelled -= OnFutureCancelled;

			_future = null;

			DoComplete(future.Result);
		}

		private void OnFutureCancelled(IFuture<LocationContentFuture.LocationContent> future)
		{
			_future.Completed -= OnFutureCompleted;
			_future.Cancelled -= OnFutureCancelled;

			_future = null;

			Debug.LogError("[LoadLocationTask] Failed to load location data");
			IsCancelled = true;
			Cancelled.Invoke(this);
		}

		private void DoComplete(LocationContentFuture.LocationContent data)
		{
			Debug.Log("[LoadLocationTask] Location content loaded, proceeding");

			// The previous location's objects, characters and floors are removed before the new
			// content is added.
			_mapModel.RemoveAllObjects();
			_mapModel.RemoveAllCharacters();
			_mapModel.RemoveAllFloors();

			_resources.Prune();

			// Load models to map
			_obstacleMapModel.SetSize(data.Location.grid_size_x, data.Location.grid_size_y);
			_obstacleMapModel.SpawnPoint = new Vector2Int(data.Location.respawn.x, data.Location.respawn.y);

			_characterStateService.MyCharacterViewModel.SetPosition(data.Location.respawn.x, data.Location.respawn.y, 0f);
			_mapModel.AddCharacter(_characterStateService.MyCharacterViewModel);
			// The respawn cell becomes its walk target, so a walk to its last target is not dropped.
			_characterStateService.MyCharacterViewModel.TargetGridPosition.Value = new Vector2Int(data.Location.respawn.x, data.Location.respawn.y);

			// Trim is off only while the target position is assigned.
			_camera.Trim = false;
			_camera.TargetPosition = _characterStateService.MyCharacterViewModel.GetPosition();
			_camera.Trim = true;

			// The task is not a MonoBehaviour, so the injected holder runs the coroutine;
			// Completed is raised at its end, frames after this call.
			_coroutineHolder.StartCoroutine(AddStuff(data.Characters, data.Objects, data.Floors));
		}

		private IEnumerator AddStuff(
			IEnumerable<ACharacterViewModel> characters,
			IEnumerable<StaticObjectModel> objects,
			IEnumerable<FloorViewModel> floors
		)
		{
			foreach (var vm in characters)
			{
				_mapModel.AddCharacter(vm);

				// One character is added per frame.
				yield return new WaitForEndOfFrame();
			}

			int i = 0;

			foreach (var vm in objects)
			{
				_mapModel.AddObject(vm);

				// Objects are added in batches of 20: with 45 objects it yields after the 20th and
				// the 40th, and the last 5 go in the same frame as the floors.
				if (++i >= 20)
				{
					i = 0;
					yield return new WaitForEndOfFrame();
				}
			}

			// All floors are added in one frame, with no yield.
			foreach (var vm in floors)
			{
				_mapModel.AddFloor(vm);
			}

			Debug.Log("[LoadLocationTask] Completed");
			IsCompleted = true;
			Completed.Invoke(this);
		}
	}
}
