/*
 * Handles placing a static object onto the map and taking objects back into stock. PlaceObject
 * adds a temporary model under StaticObjectModel.RESERVED_ID at the camera target.
 * StartHandleObject then hands that model to the move tool and subscribes to its relocation
 * events. When relocation is applied to a virtual model, the local copy is removed and a SetObject
 * request is sent; the multiplayer ObjectSetted answer then adds the confirmed model under the
 * server id. StoreObject moves an object from the map into the owned stock, at once for virtual
 * models and after the server accepts StoreObject for other models. _obtainedObjectViewModel is
 * the state all placement steps share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Input;
using Isometric;
using Map;
using Map.Obstacles;
using Map.Objects.Static;
using Map.Objects.Static.Definitions;
using Services.Definitions;
using Services.Network;
using Services.Network.Responses;
using Utils.Network;
using Zenject;

namespace Services
{
	public class ObjectsObtainingService
	{
		[Inject]
		private readonly INetworkService _networkService;

		[Inject]
		private readonly MapModel _mapModel;

		[Inject]
		private readonly StaticObjectModel.Factory _staticObjectModelFactory;

		[Inject]
		private readonly DefinitionService _definitions;

		[Inject]
		private readonly ObjectsInteractionHandler _objectsInteractionHandler;

		[Inject]
		private readonly ObstacleRelocationManager _obstacleRelocationManager;

		[Inject]
		private IStaticObjectOwnService _staticObjectOwnService;

		[Inject]
		private readonly MultiplayerService _multiplayerService;
		
		[Inject]
		private readonly IsometricCameraComponent _camera;

		[Inject]
		private readonly MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;

		public event Action<StaticObjectModel> StartedObjectHandling = _ => { };

		public event Action EndedObjectHandling = () => { };

		/// <summary>
		/// True from PlaceObject's create path until the placement is removed, cancelled or
		/// confirmed by the server, since each of those paths sets _obtainedObjectViewModel back to
		/// null.
		/// </summary>
		public bool IsLocatingObject
		{
			get { return _obtainedObjectViewModel != null; }
		}

		private string _oidToBuy;
		private bool _buyObjectDirectlyToStock;
		/// <summary>
		/// The model being placed; read by StartHandleObject, both relocation handlers and
		/// OnObjectSetted.
		/// </summary>
		private StaticObjectModel _obtainedObjectViewModel;

		/// <summary>
		/// Carries the model from StoreObject to the asynchronous completion handler, which reads
		/// it back to put it into stock.
		/// </summary>
		private StaticObjectModel _storingStaticObjectModel;
		public Dictionary<string, int> ObjectsTypesCount = new Dictionary<string, int>();

		private StaticObjectModel _bufferObjectViewModel;

		/// <summary>
		/// Zenject calls [Inject] methods after filling the injected fields, so the signal and
		/// multiplayer service are set here; the subscriptions last until the main scene destroy
		/// signal.
		/// </summary>
		[Inject]
		private void OnPostInject()
		{
			Subscribe();
		}

		private void Subscribe()
		{
			_mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
			_multiplayerService.ObjectSetted += OnObjectSetted;
		}

		private void Unsubscribe()
		{
			_mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
			_multiplayerService.ObjectSetted -= OnObjectSetted;
		}

		private void MainSceneIsGoingToDestroySignalListener()
		{
			Unsubscribe();
		}

		/// <summary>
		/// Filters owned objects by the Type of the definition looked up for oid, then decrements
		/// CountOfExemplar only on entries whose definition Id also matches.
		/// </summary>
		public void RemoveObjectFromStock(string oid)
		{
			StaticObjectDefinition targetedStaticObject = _definitions.GetStaticObject(oid);
			List<OwnedStaticObject> ownedStaticObjects = _staticObjectOwnService.OwnedStaticObjects.FindAll(x => x.Definition.Type == targetedStaticObject.Type);
			if (ownedStaticObjects.Count > 0)
			{
				foreach (OwnedStaticObject obj in ownedStaticObjects)
				{
					if (obj.Definition.Id == targetedStaticObject.Id)
					{
						obj.CountOfExemplar -= 1;
					}
				}
			}
		}

		public void PlaceObject(StaticObjectDefinition targetedStaticObject, string pattern)
		{
			// If a reserved placement model is already on the map, it is committed with
			// ApplyRelocation instead of a second reserved model being created.
			if (_mapModel.ContainsObjectWithId(StaticObjectModel.RESERVED_ID))
			{
				StaticObjectModel buildingToBuy = _mapModel.GetObjectById(StaticObjectModel.RESERVED_ID);
				buildingToBuy.ApplyRelocation();
			}
			else
			{
				// The new model starts at the camera's target iso point with regular rotation; the
				// coordinates use the invariant culture so the decimal separator is a dot in every
				// locale, e.g. 12.5 stays "12.5" rather than "12,5".
				_obtainedObjectViewModel = _staticObjectModelFactory.Create(new VisitLocationResponse.MapObjectState
				{
					id = StaticObjectModel.RESERVED_ID,
					item_id = targetedStaticObject.Id,
					pattern_id = pattern,
					rotation = StaticObjectRotation.Regular.Index,
					x = _camera.TargetIsoX.ToString(CultureInfo.InvariantCulture),
					y = _camera.TargetIsoY.ToString(CultureInfo.InvariantCulture)
				});

				_mapModel.AddObject(_obtainedObjectViewModel);
			}
			EndedObjectHandling();
		}

		/// <summary>
		/// Discards the placement model with no network call and detaches the handlers
		/// StartHandleObject attached; does nothing when no placement is in progress.
		/// </summary>
		public void RemoveObject()
		{
			if (_obtainedObjectViewModel == null)
				return;

			if (_mapModel.ContainsObjectWithId(_obtainedObjectViewModel.Id))
			{
				_mapModel.RemoveObject(_obtainedObjectViewModel);
			}
			
			_obtainedObjectViewModel.RelocationApplied -= OnRelocationApplied;
			_obtainedObjectViewModel.RelocationCanceled -= OnRelocationCanceled;
			_obtainedObjectViewModel = null;
		}

		/// <summary>
		/// Must follow PlaceObject's create path: it dereferences _obtainedObjectViewModel, so
		/// calling it with no placement model throws.
		/// </summary>
		public void StartHandleObject()
		{
			_objectsInteractionHandler.HandleObject(_obtainedObjectViewModel,
				ObjectsInteractionHandler.ObjectToolsEnum.Move);

			_obtainedObjectViewModel.RelocationApplied += OnRelocationApplied;
			_obtainedObjectViewModel.RelocationCanceled += OnRelocationCanceled;

			StartedObjectHandling(_obtainedObjectViewModel);
		}

		/// <summary>
		/// Confirms a placement from the server. It builds the real model from the response id,
		/// pattern and rotation, but keeps the definition and iso position of the local placement
		/// model, which OnRelocationApplied leaves set. Ignored when no placement is in progress.
		/// </summary>
		private void OnObjectSetted(Services.Network.Responses.MultiplayerService.ObjectSetResponse response)
		{
			if (_obtainedObjectViewModel == null)
				return;
			StaticObjectModel createdModel = _staticObjectModelFactory.Create(new VisitLocationResponse.MapObjectState
			{
				id = response.objectData.id,
				item_id = _obtainedObjectViewModel.Definition.Id,
				pattern_id = response.objectData.pattern_id,
				rotation = response.objectData.rotation,
				x = _obtainedObjectViewModel.IsoX.ToString(CultureInfo.InvariantCulture),
				y = _obtainedObjectViewModel.IsoY.ToString(CultureInfo.InvariantCulture)
			});

			// The reserved object, if still on the map, gives way to the confirmed one.
			if (_mapModel.ContainsObjectWithId(StaticObjectModel.RESERVED_ID))
			{
				_mapModel.RemoveObject(
					_mapModel.GetObjectById(StaticObjectModel.RESERVED_ID));
			}

			_mapModel.AddObject(createdModel);
			// Handlers are detached before the field is cleared so the discarded model no longer
			// calls back into this service.
			_obtainedObjectViewModel.RelocationApplied -= OnRelocationApplied;
			_obtainedObjectViewModel.RelocationCanceled -= OnRelocationCanceled;
			_obtainedObjectViewModel = null;

			EndedObjectHandling();
		}


		/// <summary>
		/// Cancelling removes a virtual placement model from the map; a non-virtual model stays
		/// where it is.
		/// </summary>
		private void OnRelocationCanceled()
		{
			if (_obtainedObjectViewModel == null) return;
			_obtainedObjectViewModel.RelocationApplied -= OnRelocationApplied;
			_obtainedObjectViewModel.RelocationCanceled -= OnRelocationCanceled;

			if (_obtainedObjectViewModel.Virtual)
				_mapModel.RemoveObject(_obtainedObjectViewModel);

			_obtainedObjectViewModel = null;

			EndedObjectHandling();
		}

		private void OnRelocationApplied()
		{
			_obtainedObjectViewModel.RelocationApplied -= OnRelocationApplied;
			_obtainedObjectViewModel.RelocationCanceled -= OnRelocationCanceled;

			// For a virtual model still on the map, the local copy is removed and SetObject is
			// sent with its grid position and rotation. The field is not cleared here, so
			// IsLocatingObject stays true until OnObjectSetted arrives.
			if (_obtainedObjectViewModel.Virtual && _mapModel.ContainsObjectWithId(_obtainedObjectViewModel.Id))
			{
				_mapModel.RemoveObject(_obtainedObjectViewModel);
				_networkService.SetObject(_obtainedObjectViewModel.Definition.Id,
					_obtainedObjectViewModel.Pattern,
					_obtainedObjectViewModel.ObjectGrid.ObstacleGridPosition, _obtainedObjectViewModel.Rotation);
			}

			EndedObjectHandling();
		}

		/// <summary>
		/// Virtual models go to stock at once; any other model is first sent to the server through
		/// StoreObject, and only a successful answer moves it to stock.
		/// </summary>
		public void StoreObject(StaticObjectModel staticObjectModel)
		{
			_storingStaticObjectModel = staticObjectModel;
			_obstacleRelocationManager.RemoveObject();
			if (_storingStaticObjectModel.Virtual)
			{
				PlaceObjectToStock(_storingStaticObjectModel);
			}
			else
			{
				var urlLoader = _networkService.StoreObject(_storingStaticObjectModel.Id);
				urlLoader.Completed += OnStoreObjectLoaderOnCompleted;
				urlLoader.Failed += OnStoreObjectLoaderOnFailed;
			}
		}

		private void OnStoreObjectLoaderOnCompleted(UrlLoader<OkResponse> loader)
		{
			// An answer carrying an error is routed to the failure handler, which also detaches
			// both callbacks.
			if (loader.Response.HasError)
			{
				OnStoreObjectLoaderOnFailed(loader, loader.Response.error.message);
				return;
			}

			loader.Completed -= OnStoreObjectLoaderOnCompleted;
			loader.Failed -= OnStoreObjectLoaderOnFailed;
			PlaceObjectToStock(_storingStaticObjectModel);
		}

		/// <summary>
		/// On failure, or an error answer, the object stays on the map and the stock is unchanged.
		/// </summary>
		private void OnStoreObjectLoaderOnFailed(UrlLoader<OkResponse> loader, string error)
		{
			loader.Completed -= OnStoreObjectLoaderOnCompleted;
			loader.Failed -= OnStoreObjectLoaderOnFailed;
			UnityEngine.Debug.LogError(string.Format("Failed to store object - '{0}'", error));
		}

		/// <summary>
		/// Increments CountOfExemplar on owned entries with the same definition Id. A new
		/// OwnedStaticObject built from the definition and all its pattern ids is added only when
		/// no owned object of the same Type exists. In both cases the model is removed from the
		/// map.
		/// </summary>
		private void PlaceObjectToStock(StaticObjectModel staticObjectModel)
		{
			List<OwnedStaticObject> ownedStaticObjects = _staticObjectOwnService.OwnedStaticObjects.FindAll(x => x.Definition.Type == staticObjectModel.Definition.Type);

			if (ownedStaticObjects.Count > 0)
			{
				foreach (OwnedStaticObject obj in ownedStaticObjects)
				{
					if (obj.Definition.Id == staticObjectModel.Definition.Id)
					{
						obj.CountOfExemplar += 1;
					}
				}
			}
			else
			{
				List<string> patterns = staticObjectModel.Definition.Patterns.Select(pattern => pattern.Id).ToList();
				OwnedStaticObject TVObject_ = new OwnedStaticObject(staticObjectModel.Definition, 1, 1, patterns);
				_staticObjectOwnService.OwnedStaticObjects.Add(TVObject_);
			}
			_mapModel.RemoveObject(staticObjectModel);
		}
	}
}
