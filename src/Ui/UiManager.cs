/*
 * Creates, tracks and destroys Unity UI views on a set of layer roots, holding each kind of view
 * in its own slot: one pop-up menu, a stack of modal windows, chat, customization, city map, HUD,
 * a menu pinned to a map object and a stats animation view. The nested factory builds each view
 * from the prefab path in its ViewDefinition attribute and binds the caller's options in a child
 * DI container. Each show method hooks the view's Closed event, and the matching handler unhooks
 * it, destroys the GameObject and clears the slot. Init must run before any show call, because it
 * stores the layer roots, builds the provider and factory, and subscribes to the kick,
 * location-load and scene-destroy events that close views. Opening a view raises InterfaceOpened
 * and records a stat; closing a window, customization, city map or map object menu raises
 * InterfaceClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Services;
using Services.Location;
using Services.Network;
using Services.Stats;
using UnityEngine;
using Ui.ActionMenu;
using Ui.Base;
using Ui.Chat;
using Ui.MetaMap;
using Ui.Tutorial;
using Utils.Locker;
using Zenject;
using Map;


namespace Ui
{
    public sealed class UiManager
    {
        /// <summary>
        /// Chooses how a new window relates to windows already on the stack: PutOnTop keeps them
        /// below it, and CloseOther closes them all first.
        /// </summary>
        public enum ShowWindowMode
        {
            PutOnTop,
            CloseOther
        }

        [Inject] private DiContainer _container;
        [Inject] private MapView _mapView;
        [Inject] private MultiplayerService _multiplayerService;
        [Inject] private CharacterStateService _characterStateService;
        [Inject] private StatService _statService;
        [Inject] private LocationService _locationService;
        [Inject] private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;

        /// <summary>
        /// The events start with a no-op handler, so they can be invoked without a null check even
        /// when nothing has subscribed.
        /// </summary>
        public event Action<string> InterfaceOpened = _ => { };
        public event Action<string> InterfaceClosed = _ => { };

        /// <summary>
        /// Set by Init; GetLayerTransform throws for any layer that is missing from this map.
        /// </summary>
        private Dictionary<UiLayer, GameObject> _layerToGameObject;
        /// <summary>
        /// Instantiated under a map object as the container that holds that object's menu.
        /// </summary>
        private GameObject _menuCanvasPrefab;

        private ViewDefinitionProvider _defProvider;
        private ViewFactory _factory;
        /// <summary>
        /// Both blockers are created when their first view opens and destroyed when their last view
        /// closes. The menu blocker is invisible (alpha 0), and the window blocker dims the screen
        /// (alpha 0.5).
        /// </summary>
        private ModalBlocker _menuBlocker;
        private ModalBlocker _windowBlocker;
        /// <summary>
        /// Each single-view slot is non-null only while its view is open, because its close handler
        /// sets it back to null.
        /// </summary>
        private IView _menuView;
        private ChatView _chatView;
        private IView _customizationView;
        private IView _cityMapView;
        private IView _hudView;
        private Transform _mapObjectMenuContainer;
        private IView _mapObjectMenuView;
        private IView _statsAnimationView;

        /// <summary>
        /// While this locker holds any lock, clicks on the menu blocker or the window blocker no
        /// longer close anything.
        /// </summary>
        private readonly Locker _blockerClickCloseLocker = new Locker();
        private Locker _chatInstanceLocker = new Locker();

        /// <summary>
        /// Enumerates the Stack, so the types come out from the topmost window down to the oldest.
        /// The sequence is evaluated lazily against the live stack.
        /// </summary>
        public IEnumerable<Type> OpenedWindows
        {
            get { return _windows.Select(it => it.GetType()); }
        }

        public float ChatWidth
        {
            get
            {
                // Returns 0 when no chat has been created.
                return _chatView != null ? _chatView.gameObject.GetComponent<RectTransform>().GetWidth() : 0f;
            }
        }

        public bool IsMapObjectMenuOpened
        {
            get { return _mapObjectMenuView != null; }
        }

        /// <summary>
        /// The only ShowCustomization overload with a single IViewOptions parameter is the generic
        /// one, so this handle can be closed over a view type found at runtime.
        /// </summary>
        private static MethodInfo ShowCustomizationMethod
        {
            get;
            set;
        }

        private static MethodInfo ShowWindowMethod
        {
            get;
            set;
        }

        public Locker ChatInstanceLocker
        {
            get { return _chatInstanceLocker; }
        }

        /// <summary>
        /// When true, OnLocationLoaded leaves customization and the city map open.
        /// </summary>
        public bool KeepWindowsOnRelocation
        {
            get;
            set;
        }

        /// <summary>
        /// Open windows, newest on top; OnWindowClosed keeps the window blocker directly beneath
        /// the top one.
        /// </summary>
        private Stack<IView> _windows = new Stack<IView>();

        static UiManager()
        {
            // Looked up once per type; ShowWindow(string) and ShowCustomization(string) call
            // MakeGenericMethod on these handles.
            ShowCustomizationMethod = typeof(UiManager).GetMethod("ShowCustomization", new[] { typeof(IViewOptions) });
            ShowWindowMethod = typeof(UiManager).GetMethod("ShowWindow", new[] { typeof(IViewOptions) });
        }

        /// <summary>
        /// Must be called before any Show or Close call, because the factory, the definition
        /// provider and the layer map are all null until then.
        /// </summary>
        public void Init(
            Dictionary<UiLayer, GameObject> layerToGameObject,
            GameObject menuCanvasPrefab)
        {
            _layerToGameObject = layerToGameObject;
            _menuCanvasPrefab = menuCanvasPrefab;

            _defProvider = new ViewDefinitionProvider();
            // The factory shares this provider to find prefab paths, so both work from one
            // attribute scan.
            _factory = new ViewFactory(_container, _defProvider);

            Subscribe();
        }

        private void Subscribe()
        {
            // Each subscription is undone in Unsubscribe, which runs when the main scene is about
            // to be destroyed.
            _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.CharacterKicked += MultiplayerServiceOnCharacterKicked;
            _locationService.LocationLoaded += OnLocationLoaded;
        }

        private void Unsubscribe()
        {
            _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.CharacterKicked -= MultiplayerServiceOnCharacterKicked;
            _locationService.LocationLoaded -= OnLocationLoaded;
        }

        private void MainSceneIsGoingToDestroySignalListener()
        {
            // Detaches from the signal and the services, so the kick and location handlers stop
            // running after the main scene goes away.
            Unsubscribe();
        }

        public void CrunchDisable()
        {
            // Deactivates the parent of the first layer root in the map, which hides every layer
            // root that shares that parent.
            _layerToGameObject.First().Value.transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Scans every type in the assembly that defines AView&lt;&gt; and keeps those that declare
        /// ViewDefinitionAttribute directly (inherit is false). Types are unique, so Add cannot
        /// meet a duplicate key.
        /// </summary>
        public static Dictionary<Type, ViewDefinitionAttribute> GetAllTypeViewDefinitionAttributes()
        {
            var viewFromAssembly = typeof(AView<>);
            var result = new Dictionary<Type, ViewDefinitionAttribute>();
            foreach (var type in Assembly.GetAssembly(viewFromAssembly).GetTypes())
            {
                var attr = Attribute.GetCustomAttribute(type, typeof(ViewDefinitionAttribute), false) as ViewDefinitionAttribute;
                if (attr != null)
                {
                    result.Add(type, attr);
                }
            }

            return result;
        }

        private void MultiplayerServiceOnCharacterKicked(global::Services.Network.Responses.MultiplayerService.CharacterKickedData characterKickedData)
        {
            // A kick of any other character is ignored; a kick of our own character closes all
            // windows, customization and the city map.
            if (characterKickedData.CharacterId != _characterStateService.CharacterId)
            {
                return;
            }

            CloseAllWindows();
            CloseCustomization();
            CloseCityMap();
        }

        private void OnLocationLoaded()
        {
            // Relocation normally closes customization and the city map, but leaves the window
            // stack and the HUD alone.
            if (KeepWindowsOnRelocation)
            {
                return;
            }
            CloseCustomization();
            CloseCityMap();
        }

        /// <summary>
        /// The id comes from the view's ViewDefinition attribute. The lookup throws
        /// ArgumentException if the view type has no such attribute, so a view without one fails
        /// here after it has been created.
        /// </summary>
        private void Notify<TView>() where TView : MonoBehaviour, IView
        {
            var interfaceOpenedName = _defProvider.GetViewDefinition<TView>().Id;
            InterfaceOpened(interfaceOpenedName);
            _statService.TrackUiShowed(interfaceOpenedName);
        }

        /// <summary>
        /// Several independent locks can be held at once; blocker clicks stay disabled until every
        /// lock has been removed.
        /// </summary>
        public void LockModalBlockerClickClose(Lock _lock)
        {
            _blockerClickCloseLocker.AddLock(_lock);
        }

        public void UnlockModalBlockerClickClose(Lock _lock)
        {
            _blockerClickCloseLocker.RemoveLock(_lock);
        }

        public void ShowMenu<TView>(Vector3 position, IViewOptions viewOptions = null) where TView : MonoBehaviour, IView
        {
            // Only one menu may exist. Closing the old menu lets OnMenuClosed, when the view
            // raises Closed, destroy the menu and its blocker, so a new blocker is created below.
            CloseMenu();

            if (_menuBlocker == null)
            {
                _menuBlocker = UnityEngine.Object.Instantiate(
                    Resources.Load<ModalBlocker>("Ui/Common/ModalBlocker"),
                    GetLayerTransform(UiLayer.PopUp),
                    false);
                // Invisible, but it still catches clicks outside the menu, and
                // OnMenuBlockerClicked then closes the menu.
                _menuBlocker.Alpha = 0f;
                _menuBlocker.Clicked += OnMenuBlockerClicked;
            }

            var instance = _factory.Create<TView>(viewOptions);
            instance.transform.SetParent(GetLayerTransform(UiLayer.PopUp), false);
            // Sets a world position, so the caller passes a world-space point rather than an
            // anchored offset.
            instance.transform.position = position;
            instance.Closed += OnMenuClosed;

            _menuView = instance;

            Notify<TView>();
        }

        public void CloseMenu()
        {
            if (_menuView != null)
            {
                _menuView.Close();
            }
        }

        public void ShowWindow(string id, IViewOptions viewOptions = null)
        {
            // Maps the string id back to the view type. First throws InvalidOperationException for
            // an unknown id, and errors inside the invoked method arrive wrapped in
            // TargetInvocationException.
            var viewType = _defProvider.GetViewDefinition(id);
            ShowWindowMethod.MakeGenericMethod(viewType).Invoke(this, new object[] { viewOptions });
        }

        public void ShowWindow<TView>(IViewOptions viewOptions = null) where TView : MonoBehaviour, IView
        {
            ShowWindow<TView>(ShowWindowMode.PutOnTop, viewOptions);
        }

        /// <summary>
        /// For example, with windows A and B open, ShowWindow&lt;C&gt;(CloseOther) closes B and
        /// then A before C opens, while PutOnTop leaves A and B under the blocker and C.
        /// </summary>
        public void ShowWindow<TView>(ShowWindowMode mode, IViewOptions viewOptions = null) where TView : MonoBehaviour, IView
        {
            switch (mode)
            {
                case ShowWindowMode.CloseOther:
                    CloseAllWindows();
                    break;

                case ShowWindowMode.PutOnTop:
                    break;

                default:
                    // Reached only by an integer cast to a value outside the two named modes.
                    throw new Exception("Unsupported show window mode '" + mode + "'");
            }

            if (_windowBlocker == null)
            {
                _windowBlocker = UnityEngine.Object.Instantiate(
                    Resources.Load<ModalBlocker>("Ui/Common/ModalBlocker"),
                    GetLayerTransform(UiLayer.PopUp),
                    false);
                _windowBlocker.Alpha = 0.5f;
                _windowBlocker.Clicked += OnWindowBlockerClicked;
            }
            else
            {
                // Moves the existing blocker to the end of the PopUp layer's children. The new
                // window, appended after it by SetParent, then sits above the blocker, and the
                // older windows sit below it.
                _windowBlocker.transform.SetAsLastSibling();
            }

            var instance = _factory.Create<TView>(viewOptions);
            instance.transform.SetParent(GetLayerTransform(UiLayer.PopUp), false);
            instance.Closed += OnWindowClosed;

            _windows.Push(instance);

            Notify<TView>();
        }

        /// <summary>
        /// Closes only the newest window; the blocker and the remaining windows are reordered in
        /// OnWindowClosed.
        /// </summary>
        public void CloseTopWindow()
        {
            if (_windows.Count > 0)
            {
                _windows.Peek().Close();
            }
        }

        public void CloseAllWindows()
        {
            // The loop ends only because each Close makes OnWindowClosed pop that view from the
            // stack, so Close must raise Closed synchronously.
            while (_windows.Count > 0)
            {
                _windows.Peek().Close();
            }
        }

        public void ShowChat(ChatViewOptions viewOptions = null)
        {
            // Tracks the opening before the view exists or is updated, so the stat is recorded
            // even on a repeat call that only changes options.
            Notify<ChatView>();

            // The chat view is reused rather than recreated; nothing in this class hooks its
            // Closed event or clears this slot.
            if (_chatView != null)
            {
                _chatView.SetViewOptions(viewOptions);
            }
            else
            {
                _chatView = _factory.Create<ChatView>(viewOptions);
                _chatView.transform.SetParent(GetLayerTransform(UiLayer.PopUp), false);
                // Sibling index 0 places the chat behind every other view and blocker on the PopUp
                // layer.
                _chatView.transform.SetSiblingIndex(0);
            }
        }

        /// <summary>
        /// Only records the opening for a chat that already exists; nothing is created or shown.
        /// </summary>
        public void ChatOpened()
        {
            Notify<ChatView>();
        }

        public void ShowCustomization(string id, IViewOptions viewOptions = null)
        {
            var viewType = _defProvider.GetViewDefinition(id);
            ShowCustomizationMethod.MakeGenericMethod(viewType).Invoke(this, new object[] { viewOptions });
        }

        public void ShowCustomization<TView>(IViewOptions viewOptions = null) where TView : MonoBehaviour, IView, IClosable
        {
            CloseMapObjectMenu();
            // Closes any map object menu and any earlier customization first, so at most one
            // customization view exists.
            CloseCustomization();

            var instance = _factory.Create<TView>(viewOptions);
            instance.Closed += OnCustomizationClosed;
            instance.transform.SetParent(GetLayerTransform(UiLayer.PopUp), false);

            _customizationView = instance;

            Notify<TView>();
        }

        public void CloseCustomization()
        {
            if (_customizationView != null)
            {
                _customizationView.Close();
            }
        }

        /// <summary>
        /// Deactivates the view without destroying it, so the no-argument ShowCustomization can
        /// bring back the same instance and its state.
        /// </summary>
        public void HideCustomization()
        {
            if (_customizationView != null)
            {
                _customizationView.gameObject.SetActive(false);
            }
        }

        public void ShowCustomization()
        {
            if (_customizationView != null)
            {
                _customizationView.gameObject.SetActive(true);
            }
        }

        public void ShowCityMap(IViewOptions viewOptions = null)
        {
            // Only one city map exists; a repeat call is ignored, even if it passes different
            // options.
            if (_cityMapView != null)
            {
                return;
            }

            var instance = _factory.Create<MetaMapView>(viewOptions);
            instance.transform.SetParent(GetLayerTransform(UiLayer.MetaMap), false);
            instance.Closed += OnCityMapClosed;

            _cityMapView = instance;

            Notify<MetaMapView>();
        }

        public void CloseCityMap()
        {
            if (_cityMapView != null)
            {
                _cityMapView.Close();
            }
        }

        public void ToggleCityMap()
        {
            // Opening the map also closes customization and every window, so the map is not left
            // underneath them.
            if (_cityMapView == null)
            {
                ShowCityMap();
                CloseCustomization();
                CloseAllWindows();
            }
            else
            {
                CloseCityMap();
            }
        }

        /// <summary>
        /// Goes on the Screen layer rather than PopUp. Closing the HUD raises no InterfaceClosed.
        /// </summary>
        public void ShowHud<TView>(IViewOptions viewOptions = null) where TView : MonoBehaviour, IView
        {
            var instance = _factory.Create<TView>(viewOptions);
            instance.transform.SetParent(GetLayerTransform(UiLayer.Screen), false);
            instance.Closed += OnHudClosed;

            _hudView = instance;

            Notify<TView>();
        }

        public void CloseHud()
        {
            if (_hudView != null)
            {
                _hudView.Close();
            }
        }

        public void ShowCharacterMenu<TView>(int characterId, IViewOptions viewOptions = null)
            where TView : MonoBehaviour, IView, IClosable
        {
            // Pins the menu to the avatar's transform, so the menu moves with the character.
            ShowMapObjectMenu<TView>(_mapView.GetAvatarView(characterId).gameObject.transform, viewOptions);
        }

        public void ShowStaticObjectMenu<TView>(int staticObjectId, IViewOptions viewOptions = null)
            where TView : MonoBehaviour, IView, IClosable
        {
            ShowMapObjectMenu<TView>(_mapView.GetObjectView(staticObjectId).gameObject.transform, viewOptions);
        }

        public void CloseMapObjectMenu()
        {
            if (_mapObjectMenuView == null)
                return;

            // The id is read before Close, because OnMapObjectMenuClosed sets _mapObjectMenuView
            // to null. InterfaceClosed is raised here rather than in that handler.
            var interfaceClosedName = _defProvider.GetViewDefinition(_mapObjectMenuView.GetType()).Id;
            _mapObjectMenuView.Close();
            InterfaceClosed(interfaceClosedName);
        }

        public void ShowStatsAnimationView<TView>(IViewOptions viewOptions = null)
            where TView : MonoBehaviour, IView
        {
            var instance = _factory.Create<TView>(viewOptions);
            // Placed on its own StatsAnimationCanvas layer; closing it raises no InterfaceClosed.
            instance.transform.SetParent(GetLayerTransform(UiLayer.StatsAnimationCanvas), false);
            instance.Closed += OnStatsAnimationViewClosed;

            _statsAnimationView = instance;
            Notify<TView>();
        }

        public void CloseStatsAnimationView()
        {
            if (_statsAnimationView != null)
            {
                _statsAnimationView.Close();
            }
        }

        [Obsolete("Use explicit show methods")]
        public TView Show<TView>(IViewOptions viewOptions = null) where TView : MonoBehaviour, IView
        {
            // Takes the layer from the view's attribute instead of a fixed slot. The returned
            // instance is not tracked, so only the caller can close it.
            var layer = _defProvider.GetViewDefinition<TView>().Layer;

            var instance = _factory.Create<TView>(viewOptions);
            instance.transform.SetParent(GetLayerTransform(layer), false);
            instance.Closed += OnViewClosed;

            // A tutorial dialog hides the whole Dialog layer until OnViewClosed turns it back on.
            if (instance is TutorialDialogView)
            {
                GetLayerTransform(UiLayer.Dialog).gameObject.SetActive(false);
            }
            Notify<TView>();
            return instance;
        }

        /// <summary>
        /// Destroys the menu and its blocker together, so the next ShowMenu always starts with no
        /// blocker.
        /// </summary>
        private void OnMenuClosed(IView view)
        {
            view.Closed -= OnMenuClosed;
            GameObject.Destroy(view.gameObject);
            _menuView = null;

            _menuBlocker.Clicked -= OnMenuBlockerClicked;
            GameObject.Destroy(_menuBlocker.gameObject);
            _menuBlocker = null;
        }

        private void OnMenuBlockerClicked()
        {
            if (_menuView != null)
            {
                // A held lock swallows the click and leaves the menu open.
                if (_blockerClickCloseLocker.IsLocked)
                    return;

                CloseMenu();
            }
            else
            {
                UnityEngine.Debug.LogError("Clicked menu blocker while no menu is open");
            }
        }

        /// <summary>
        /// Removes the view wherever it sits in the stack. For example, with stack A, B, C (C on
        /// top) and B closing, C is popped aside, B is popped and destroyed, and C is pushed back,
        /// leaving A, C. The view must be on the stack; otherwise Pop empties the stack and throws.
        /// </summary>
        private void OnWindowClosed(IView view)
        {
            if (_windows.Peek() != view)
            {
                UnityEngine.Debug.LogWarning("Closing a non-top window '" + view.GetType() + "'");
            }

            // remove everything up to view from stack
            IView item;
            var toPut = new Stack<IView>();
            while ((item = _windows.Pop()) != view)
            {
                toPut.Push(item);
            }

            view.Closed -= OnWindowClosed;
            GameObject.Destroy(view.gameObject);

            // put the rest on stack
            while (toPut.Count > 0)
            {
                _windows.Push(toPut.Pop());
            }

            if (_windows.Count > 0)
            {
                // The blocker is moved to the end first and the top window after it, so the top
                // window ends up above the blocker and every other window below it.
                _windowBlocker.transform.SetAsLastSibling();
                _windows.Peek().gameObject.transform.SetAsLastSibling();
            }
            else
            {
                // With no windows left, the blocker is removed, and the next ShowWindow creates a
                // new one.
                _windowBlocker.Clicked -= OnWindowBlockerClicked;
                GameObject.Destroy(_windowBlocker.gameObject);
                _windowBlocker = null;
            }

            // The type is read from the destroyed view only to look up its attribute id.
            var interfaceClosedName = _defProvider.GetViewDefinition(view.GetType()).Id;
            InterfaceClosed(interfaceClosedName);
        }

        private void OnWindowBlockerClicked()
        {
            if (_windows.Count > 0)
            {
                // A held lock swallows the click, so the top window stays open.
                if (_blockerClickCloseLocker.IsLocked)
                    return;

                _windows.Peek().Close();
            }
            else
            {
                UnityEngine.Debug.LogError("Clicked window blocker while no windows or dialogs are open");
            }
        }

        /// <summary>
        /// Clears the slot and raises InterfaceClosed with the view's id, which is looked up from
        /// its type after the GameObject has been destroyed.
        /// </summary>
        private void OnCustomizationClosed(IView view)
        {
            view.Closed -= OnCustomizationClosed;
            GameObject.Destroy(view.gameObject);
            _customizationView = null;

            var interfaceClosedName = _defProvider.GetViewDefinition(view.GetType()).Id;
            InterfaceClosed(interfaceClosedName);
        }

        /// <summary>
        /// Clearing the slot lets ShowCityMap and ToggleCityMap create a new map afterwards.
        /// </summary>
        private void OnCityMapClosed(IView view)
        {
            view.Closed -= OnCityMapClosed;
            GameObject.Destroy(view.gameObject);
            _cityMapView = null;

            var interfaceClosedName = _defProvider.GetViewDefinition(view.GetType()).Id;
            InterfaceClosed(interfaceClosedName);
        }

        /// <summary>
        /// Clears the slot only; closing the HUD raises no InterfaceClosed.
        /// </summary>
        private void OnHudClosed(IView view)
        {
            view.Closed -= OnHudClosed;
            GameObject.Destroy(view.gameObject);
            _hudView = null;
        }

        /// <summary>
        /// Clears the slot only; closing the stats animation view raises no InterfaceClosed.
        /// </summary>
        private void OnStatsAnimationViewClosed(IView view)
        {
            view.Closed -= OnStatsAnimationViewClosed;
            GameObject.Destroy(view.gameObject);
            _statsAnimationView = null;
        }

        private void ShowMapObjectMenu<TView>(Transform mapObjecTransform, IViewOptions viewOptions = null)
            where TView : MonoBehaviour, IView, IClosable
        {
            // Replaces any open map object menu, so only one exists at a time.
            CloseMapObjectMenu();

            // The canvas is created as a child of the map object, so the menu placed inside it
            // follows that object.
            _mapObjectMenuContainer = GameObject.Instantiate(_menuCanvasPrefab, mapObjecTransform, false).transform;

            var instance = _factory.Create<TView>(viewOptions);
            _mapObjectMenuView = instance;
            _mapObjectMenuView.gameObject.transform.SetParent(_mapObjectMenuContainer, false);
            _mapObjectMenuView.Closed += OnMapObjectMenuClosed;

            Notify<TView>();
        }

        private void OnMapObjectMenuClosed(IView view)
        {
            view.Closed -= OnMapObjectMenuClosed;
            GameObject.Destroy(view.gameObject);
            // The container canvas is destroyed too; each menu gets a fresh container from
            // ShowMapObjectMenu.
            _mapObjectMenuView = null;

            GameObject.Destroy(_mapObjectMenuContainer.gameObject);
            _mapObjectMenuContainer = null;
        }

        private void OnViewClosed(IView view)
        {
            view.Closed -= OnViewClosed;
            // Turns the Dialog layer back on; it was hidden when Show opened a tutorial dialog.
            if (view is TutorialDialogView)
            {
                GetLayerTransform(UiLayer.Dialog).gameObject.SetActive(true);
            }
            GameObject.Destroy(view.gameObject);
        }

        private Transform GetLayerTransform(UiLayer layer)
        {
            if (!_layerToGameObject.ContainsKey(layer))
            {
                // An explicit error in place of the KeyNotFoundException that the indexer would
                // throw.
                throw new ArgumentException("Layer " + layer + " is not present in _layerToGameObject");
            }

            return _layerToGameObject[layer].transform;
        }

        /// <summary>
        /// Wraps the attribute scan and answers lookups in both directions: from type to attribute
        /// and from id to type.
        /// </summary>
        internal class ViewDefinitionProvider
        {
            private readonly Dictionary<Type, ViewDefinitionAttribute> _attributesMap;

            public ViewDefinitionProvider()
            {
                _attributesMap = GetAllTypeViewDefinitionAttributes();
            }

            public Type GetViewDefinition(string id)
            {
                // Linear search over the map. If two types share an id, the first one in
                // enumeration order wins; if none matches, First throws InvalidOperationException.
                return _attributesMap.First(it => it.Value.Id == id).Key;
            }

            public ViewDefinitionAttribute GetViewDefinition<TView>()
            {
                return GetViewDefinition(typeof(TView));
            }

            public ViewDefinitionAttribute GetViewDefinition(Type viewType)
            {
                ViewDefinitionAttribute attr;
                if (!_attributesMap.TryGetValue(viewType, out attr))
                {
                    throw new ArgumentException("View type must have ViewDefinition attribute");
                }
                return attr;
            }
        }

        /// <summary>
        /// Creates view prefabs through DI, so each view can have the options for its own call
        /// injected.
        /// </summary>
        internal class ViewFactory
        {
            private readonly DiContainer _di;
            private readonly ViewDefinitionProvider _defProvider;

            public ViewFactory(DiContainer di, ViewDefinitionProvider viewDefinitionProvider)
            {
                _di = di;
                _defProvider = viewDefinitionProvider;
            }

            public TView Create<TView>(IViewOptions viewOptions) where TView : MonoBehaviour
            {
                var viewType = typeof(TView);

                var prefabPath = _defProvider.GetViewDefinition<TView>().PrefabPath;

                var childContainer = _di.CreateSubContainer();
                // The options are bound only in this child container, so each view receives its
                // own call's options and not another view's.
                childContainer.Bind<IViewOptions>().FromInstance(viewOptions).AsSingle();

                // The prefab path must name a Resources asset that carries a TView component.
                var instance = childContainer.InstantiatePrefabResourceForComponent<TView>(prefabPath);

                if (instance == null)
                {
                    throw new Exception("Prefab '" + prefabPath + "' must have '" + viewType.FullName + "' attached");
                }

                return instance;
            }
        }
    }
}
