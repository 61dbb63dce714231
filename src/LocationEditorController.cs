/*
 * Runs the location editor scene. Start wires the UI layers to their canvases under UiRoot, runs
 * the location-service and user-options initialization tasks with edit mode switched on, requests
 * the bundle checksum manifest, and selects the "club" location. LoadObjects replaces the map
 * contents with those of a LocationDefinition and adds a "respawn_point" object with id 900, which
 * marks the spawn point as a movable object. SaveObjects writes the map back into the same
 * definition and pulls that marker out into respawn. SaveObjects and SetSize write into the stored
 * definition, so LoadObjects must run first.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using LocationEditor;
using Map;
using Map.Obstacles;
using Map.Objects.Static;
using Map.Objects.Static.Definitions;
using Services;
using Services.Definitions;
using Services.Location;
using Services.Network.Responses;
using Services.Resource;
using Ui;
using Ui.Base;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Collections.Generic;
using System.Linq;

public class LocationEditorController : MonoBehaviour
{
    /// <summary>
    /// Parent of the canvases that Start looks up by name.
    /// </summary>
    [SerializeField] private GameObject UiRoot;

    [Inject] private MapModel _mapModel;

    [Inject] ObstacleMapModel _obstacleMapModel;
    [Inject] StaticObjectModel.Factory _factory;

    [Inject] DefinitionService definitionService;

    [Inject] UiManager _uiManager;

    [Inject] DiContainer Container;
    [Inject] private LocationService _locationService;
    [Inject] private FloorViewModel.Factory _floorViewModelFactory;
    [Inject] private IStaticObjectOwnService _staticObjectOwnService;
    [Inject] private ObjectsObtainingService _objectsObtainingService;
    
    [Inject] public ResourcesService resources;
    [Inject] private Services.Bundle.BundleService _bundleService;
    [Inject] private ApplicationConfig _applicationConfig;
    [Inject] public Isometric.IsometricCameraComponent IsometricCameraComponent;

    private LocationDefinition _locationDefinition;
    public LocationDefinition locationDefinition => _locationDefinition;


    void Start()
    {
        // The child names must match exactly; Transform.Find returns null for a missing child, and
        // reading .gameObject from that null throws.
        var uiLayerToGameObject = new Dictionary<UiLayer, GameObject>
        {
            {UiLayer.Screen, UiRoot.transform.Find("Screen Canvas").gameObject},
            {UiLayer.MetaMap, UiRoot.transform.Find("MetaMap Canvas").gameObject},
            {UiLayer.PopUp, UiRoot.transform.Find("Popup Canvas").gameObject},  
            {UiLayer.Shop, UiRoot.transform.Find("Shop Canvas").gameObject},
            {UiLayer.Dialog, UiRoot.transform.Find("Dialog Canvas").gameObject},
            {UiLayer.LoadingScreen, UiRoot.transform.Find("LoadingScreen Canvas").gameObject},
            {UiLayer.OverLoadingConvas, UiRoot.transform.Find("OverLoadingConvas").gameObject},
            {UiLayer.StatsAnimationCanvas,  UiRoot.transform.Find("StatsAnimationCanvas").gameObject},
        };
        
        _uiManager.Init(uiLayerToGameObject, Resources.Load<GameObject>("Ui/Common/MenuCanvas"));
        // CreateTask returns the task as the interface type, so the cast below is needed to set
        // the InitLocationServiceTask field before Start is called.
        var task = CreateTask<Initialization.InitLocationServiceTask>();

        ((Initialization.InitLocationServiceTask) task)._editMode = true;
        task.Start();
        var task2 = CreateTask<Initialization.InitializeUserOptions>();
        task2.Start();
        // The objects' art comes from the bundles, which need the manifest before any loads; the
        // bundle task can't run here, as the editor has no game network service.
        var manifestLoader = new Utils.Network.UrlLoader<Services.Bundle.Crc32Manifest>(new Utils.Network.UrlRequest(
            _applicationConfig.Servers.ResourcesBaseUrl + "checksum.json?dev", Utils.Network.UrlRequestMethod.GET));
        // The bundle service is initialized only after the manifest response arrives, with "dev"
        // as its first argument.
        manifestLoader.Completed += loader => _bundleService.Init("dev", loader.Response);
        // The editor starts on the "club" location at index 0; SetLocatoinParams changes this
        // later.
        _locationService.CurrentLocationSpecifier = new LocationSpecifier("club", 0);
        _staticObjectOwnService.Init(new List<OwnedStaticObject>());
    }

    /// <summary>
    /// Creates the task with new T() and then lets Container.Inject fill its [Inject] members, so
    /// every task gets the scene's bindings without a constructor that takes them.
    /// </summary>
    private Utils.Task.IInitializeTask<Utils.Task.InitializeErrorInfo> CreateTask<T>() where T : class, Utils.Task.IInitializeTask<Utils.Task.InitializeErrorInfo>, new()
    {
        var task = new T();
        Container.Inject(task);
        return task;
    }

    /// <summary>
    /// Clears all objects, characters and floors, prunes resources and resizes the obstacle grid
    /// before it adds anything, so nothing from a previously loaded location remains.
    /// </summary>
    public void LoadObjects(LocationDefinition locationDefinition, Dictionary<string, StaticObjectDefinition> objectDefinitions)
    {
        Debug.Log("[LoadLocationTask] Location content loaded, proceeding");

        _locationDefinition = locationDefinition;
        _mapModel.RemoveAllObjects();
        _mapModel.RemoveAllCharacters();
        _mapModel.RemoveAllFloors();
        resources.Prune();
        _obstacleMapModel.SetSize(_locationDefinition.grid_size_x, _locationDefinition.grid_size_y);
        _obstacleMapModel.SpawnPoint = new Vector2Int(_locationDefinition.respawn.x, _locationDefinition.respawn.y);
        // Only the static object definitions are passed to the definition service; every other
        // argument is null.
        definitionService.Init(null, null, objectDefinitions, null, null, null, null, null, null, null, null, null);
        // Select is lazy, so the factory creates each model only as the foreach below walks the
        // sequence.
        var staticObjects = _locationDefinition.objects.Select((state => { return _factory.Create(state); }));

        foreach (var staticObjectModel in staticObjects)
        {
            _mapModel.AddObject(staticObjectModel);
        }



        // The spawn marker is added as an ordinary map object so it can be moved like any other
        // object; its coordinates are stored as strings, which is the form MapObjectState uses.
        _mapModel.AddObject(_factory.Create(new VisitLocationResponse.MapObjectState()
        {
            id = 900,
            item_id = "respawn_point",
            pattern_id = "default",
            rotation = 0,
            x = _locationDefinition.respawn.x.ToString(),
            y = _locationDefinition.respawn.y.ToString()
        }));


        var floors = _locationDefinition.floors.Select(it => { return _floorViewModelFactory.Create(it); });
        foreach (var floorViewModel in floors)
        {
            _mapModel.AddFloor(floorViewModel);
        }

        // Raised only after objects and floors have been added, so listeners see the complete map.
        _locationService.InvokeLocationLoad();
    }

    public void RemoveObject(int id)
    {
        _mapModel.RemoveObject(id);
    }

    /// <summary>
    /// Relies on PlaceObject leaving the new object under StaticObjectModel.RESERVED_ID; relocation
    /// starts on it at once, so the user places it straight away.
    /// </summary>
    public void ObtainObject(StaticObjectDefinition def, string pattern)
    {
        _objectsObtainingService.PlaceObject(def, pattern);
        var newObj = _mapModel.GetObjectById(StaticObjectModel.RESERVED_ID);
        newObj.StartRelocation();
    }

    public void ObtainFloor(FloorObjectData floorObjectData, string pattern)
    {
        var floor = _floorViewModelFactory.Create(floorObjectData);
        // The new id is one more than the largest existing floor id, starting from 1. For floors
        // with ids 3 and 7, freeId becomes 7 and then 8. With no floors, the new id is 2.
        var freeId = 1;
        foreach (var m in _mapModel.GetAllFloors())
        {
            if (freeId < m.Id)
            {
                freeId = m.Id;
            }
        }

        freeId++;
        floor.FloorObjectData.Id = freeId;

        _mapModel.AddFloor(floor);
    }

    /// <summary>
    /// Rebuilds the object list from the current map. Coordinates are formatted with the invariant
    /// culture so the saved text does not depend on the machine's locale.
    /// </summary>
    public LocationDefinition SaveObjects()
    {
        var result = new List<VisitLocationResponse.MapObjectState>();
        var objectLists = _mapModel.GetAllObjects();
        foreach (var @object in objectLists)
        {
            result.Add(new VisitLocationResponse.MapObjectState()
            {
                id = @object.Id,
                item_id = @object.Definition.Id,
                rotation = @object.Rotation.Index,
                pattern_id = @object.Pattern,
                x = @object.IsoX.ToString(CultureInfo.InvariantCulture),
                y = @object.IsoY.ToString(CultureInfo.InvariantCulture)
            });
        }

        // The spawn marker is found by the "respawn_point" item id LoadObjects gave it, taken out of
        // the saved object list and stored as the respawn point; First throws if no object has that id.
        var respawnPoint = result.First((x) => x.item_id == "respawn_point");

        // Removing the marker keeps it out of objects; its position is stored only in respawn.
        result.Remove(respawnPoint);

        _locationDefinition.objects = result.ToArray();

        // The grid size is taken from the obstacle map, which SetSize keeps in step with the
        // definition.
        _locationDefinition.grid_size_x = _obstacleMapModel.Width;
        _locationDefinition.grid_size_y = _obstacleMapModel.Height;
        _locationDefinition.respawn = new VisitLocationResponse.Point()
        {
            x = int.Parse(respawnPoint.x),
            y = int.Parse(respawnPoint.y),
        };

        return this._locationDefinition;
    }

    /// <summary>
    /// Resizes the obstacle map and writes the new size into the stored definition, so the next
    /// save carries the new size.
    /// </summary>
    public void SetSize(int x, int y)
    {
        _obstacleMapModel.SetSize(x, y);
        _locationDefinition.grid_size_x = x;
        _locationDefinition.grid_size_y = y;
    }

    public IEnumerable<string> GetLocationParams()
    {
        return _locationService.GetLoactionMetaDataTypeList();
    }

    public void SetLocatoinParams(string paramName)
    {
        _locationService.CurrentLocationSpecifier = new LocationSpecifier(paramName, 0);
    }

    /// <summary>
    /// Location data the editor loads and saves: grid size, respawn point, floors and placed
    /// objects. max_characters is carried through; this controller never changes it.
    /// </summary>
    public class LocationDefinition
    {
        public int grid_size_x;
        public int grid_size_y;
        public int max_characters;
        public VisitLocationResponse.Point respawn;
        public FloorObjectData[] floors;
		public VisitLocationResponse.MapObjectState[] objects;
    }
}
