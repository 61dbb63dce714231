/*
 * Tracks one static object while it is being moved and saves its new position. HandleObject
 * subscribes to the model's relocation events. Applying sends RelocateObject for non-virtual
 * models, and both applying and cancelling end in StopHandling, which detaches the handlers and
 * drops the model.
 */
using Input;
using Map.Obstacles;
using Map.Objects.Static;
using Services.Network;
using Services.Network.Responses;
using Utils.Network;
using Zenject;
using UnityEngine;

namespace Services
{
	public class ObjectsRelocationService
	{
		private readonly INetworkService _networkService;

		private StaticObjectModel _staticObjectModel;

		[Inject]
		public ObjectsRelocationService(INetworkService networkService)
		{
			_networkService = networkService;
		}

		public void HandleObject(StaticObjectModel staticObjectModel)
		{
			_staticObjectModel = staticObjectModel;
			_staticObjectModel.RelocationApplied += OnRelocationApplied;
			_staticObjectModel.RelocationCanceled += ModelOnRelocationCanceled;
		}

		private void ModelOnRelocationCanceled()
		{
			StopHandling();
		}

		private void OnRelocationApplied()
		{
			// Virtual models are skipped; only non-virtual ones are sent to RelocateObject with
			// their grid position and rotation.
			if (!_staticObjectModel.Virtual)
			{
				_networkService.RelocateObject(
					_staticObjectModel.Id,
					_staticObjectModel.ObjectGrid.ObstacleGridPosition, _staticObjectModel.Rotation);
			}

			StopHandling();
		}

		private void OnRelocateObjectFailed(UrlLoader<OkResponse> urlLoader, string error)
		{
			urlLoader.Completed -= OnRelocateObjectCompleted;
			urlLoader.Failed -= OnRelocateObjectFailed;
			Debug.LogError(string.Format("Failed to init new objects position save'. Error: '{0}'", error));
		}

		private void OnRelocateObjectCompleted(UrlLoader<OkResponse> urlLoader)
		{
			urlLoader.Completed -= OnRelocateObjectCompleted;
			urlLoader.Failed -= OnRelocateObjectFailed;

			if (urlLoader.Response.HasError)
			{
				Debug.LogError(string.Format("Failed to save new objects position'. Error: '{0}'",
					urlLoader.Response.error));
			}
		}

		/// <summary>
		/// Needs a prior HandleObject: it dereferences _staticObjectModel, so a second call after
		/// the model was cleared throws NullReferenceException.
		/// </summary>
		public void StopHandling()
		{
			_staticObjectModel.RelocationApplied -= OnRelocationApplied;
			_staticObjectModel.RelocationCanceled -= ModelOnRelocationCanceled;
			_staticObjectModel = null;
		}
	}
}
