/*
 * Prepares what a floor view needs from one FloorObjectData: four projected corner points and a
 * material made from the floor sprite of the tile's rotation definition. The constructor runs Init
 * at once. Init projects the corners, looks up the definition and starts a rotation definition
 * future. When that future completes, either at once or later, the floor sprite is loaded, turned
 * into a material and published through Material. OnDestroy returns the sprite future to the
 * material provider.
 */
using Isometric;
using Map.Objects.Static;
using Map.Objects.Static.Definitions;
using ModestTree.Util;
using Services.Definitions;
using Services.Resource;
using UnityEngine;
using Utils;
using Zenject;

namespace Map
{
	public class FloorViewModel
	{
		private readonly IsometricProjector _isometricProjector;
		private readonly DefinitionService _definitionService;
		private readonly MaterialProvider _materialProvider;
		private readonly ResourcesService _resourcesService;
		/// <summary>
		/// Views listen to Changed on this value to pick up the material once the sprite has been
		/// requested.
		/// </summary>
		public ObservedValue<Material> Material = new ObservedValue<Material>();

		/// <summary>
		/// Kept so OnDestroy can release the same future the material came from; it stays null if
		/// the rotations never complete.
		/// </summary>
		private IFuture<Sprite> _spriteFuture;

		public FloorViewModel(IsometricProjector isometricProjector, DefinitionService definitionService, MaterialProvider materialProvider, ResourcesService resourcesService, FloorObjectData floorObjectData, MapModel mapModel)
		{
			_resourcesService = resourcesService;
			_materialProvider = materialProvider;
			_isometricProjector = isometricProjector;
			FloorObjectData = floorObjectData;
			Pattern = floorObjectData.Pattern;
			_definitionService = definitionService;
			Init();
		}

		public int Id => FloorObjectData.Id;

		public string DefId => FloorObjectData.DefId;

		public Vector3[] Verticles { get; private set; }

		public StaticObjectDefinition Definition { get; private set; }

		public string Pattern { get; private set; }

		public FloorObjectData FloorObjectData { get; private set; }

		private void Init()
		{
			SetVerticles();
			Definition = _definitionService.GetStaticObject(FloorObjectData.DefId);
			var definition = new StaticObjectRotationDefenitionFuture(_resourcesService, Definition.CompositeBundleName,
				StaticObjectRotation.ForIndex(FloorObjectData.Rotation), Pattern);

			// Checking the state first covers a future that is already finished before any handler
			// is attached.
			if (definition.IsCompleted)
			{
				OnRotationsComplete(definition);
			}
			else if (definition.IsCancelled)
			{
				OnRotationsCanceled(definition);
			}
			else
			{
				definition.Completed += OnRotationsComplete;
				definition.Cancelled += OnRotationsCanceled;
			}
		}

		/// <summary>
		/// Corners run origin, +Width, +Width+Height, +Height in iso cells. For example,
		/// Coordinates (2,3) with size 4x2 gives (2,3), (6,3), (6,5) and (2,5) before projection.
		/// </summary>
		private void SetVerticles()
		{
			Verticles = new[]
			{
				_isometricProjector.IsoToUnity(new Vector3(FloorObjectData.Coordinates.x, FloorObjectData.Coordinates.y)),
				_isometricProjector.IsoToUnity(new Vector3(FloorObjectData.Coordinates.x + FloorObjectData.Width, FloorObjectData.Coordinates.y)),
				_isometricProjector.IsoToUnity(new Vector3(FloorObjectData.Coordinates.x + FloorObjectData.Width, FloorObjectData.Coordinates.y + FloorObjectData.Height)),
				_isometricProjector.IsoToUnity(new Vector3(FloorObjectData.Coordinates.x, FloorObjectData.Coordinates.y + FloorObjectData.Height))
			};
			
		}

		/// <summary>
		/// Both handlers detach both events, so whichever outcome fires, the future no longer holds
		/// this model.
		/// </summary>
		private void OnRotationsComplete(IFuture<ValuePair<StaticObjectRotationDefinition, bool>> future)
		{
			future.Completed -= OnRotationsComplete;
			future.Cancelled -= OnRotationsCanceled;

			StaticObjectDefinition def = _definitionService.GetStaticObject(FloorObjectData.DefId);
			FlatLayerDefinition flatLayerDefinition = future.Result.First.Floor;
            _spriteFuture = _resourcesService.Load<Sprite>(def.CompositeBundleName, flatLayerDefinition.ResourceName);
            Material.Value = _materialProvider.GetMaterial(_spriteFuture);
        }

		private void OnRotationsCanceled(IFuture<ValuePair<StaticObjectRotationDefinition, bool>> future)
		{
			future.Completed -= OnRotationsComplete;
			future.Cancelled -= OnRotationsCanceled;
		}

		public void OnDestroy()
		{
			if (_spriteFuture != null)
			{
				_materialProvider.Release(_spriteFuture);
			}
		}

		/// <summary>
		/// Lets Zenject build a view model from a FloorObjectData, with the other constructor
		/// arguments injected.
		/// </summary>
		public class Factory : PlaceholderFactory<FloorObjectData, FloorViewModel>
		{
		}
	}
}
