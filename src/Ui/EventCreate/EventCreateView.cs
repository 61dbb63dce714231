/*
 * A pop-up window where the player sets up an event: type, location, members type, duration,
 * capacity, required level, name, and VIP and boosted flags. Widget callbacks write each choice
 * into EventCreateViewModel. The view model raises EventCreateParametersChanged to refresh the
 * cost on the create button and CloseRequared to close the window. Init runs once the view model
 * is ready: it subscribes the handlers and fills the five scroll views from the view model's
 * lists, and OnBeforeClose removes those subscriptions. Picking an event type highlights matching
 * locations, and picking a location highlights matching event types and rebuilds the capacity
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Services.Localization;
using UnityEngine;
using UnityEngine.UI;
using Ui.ActionMenu;
using Ui.Base;
using Zenject;

namespace Ui.EventCreate
{
  /// <summary>
  /// Registers the prefab path, a key and the PopUp layer this window is shown on.
  /// </summary>
  [ViewDefinition("Ui/Windows/Events/EventCreate", "social_eventcreate", UiLayer.PopUp)]
  public class EventCreateView : AView<EventCreateViewModel>, IClosable
  {
    [Inject]
    private ILocalizationService _localizationService;
    
    [Inject]
    private DiContainer _diContainer;

    /// <summary>
    /// The type and location scroll views filter each other: a selection in one highlights the
    /// compatible elements of the other.
    /// </summary>
    [SerializeField] private CentralElementSelectionScrollView _eventTypesCentralElementSelectionScrollView;
    [SerializeField] private CentralElementSelectionScrollView _locationsCentralElementSelectionScrollView;
    
    /// <summary>
    /// The dropdown's integer Value is cast straight to EventMembersType, so option order must
    /// match the enum values.
    /// </summary>
    [SerializeField] private Utils.UiDropDownLocalizerComponent _membersDropdown;
    
    [SerializeField] private CentralElementSelectionScrollView _durationsCentralElementSelectionScrollView;
    [SerializeField] private CentralElementSelectionScrollView _capacityCentralElementSelectionScrollView;
    [SerializeField] private CentralElementSelectionScrollView _requaredLevelCentralElementSelectionScrollView;
    
    [SerializeField] private InputField _nameInputField;
    [SerializeField] private Type.ToggleView _vipToggle;
    [SerializeField] private Type.ToggleView _boostedToggle;
    
    [SerializeField] private Utils.UiTextLocalizerComponent _createEventButtonText;

    /// <summary>
    /// Prefabs cloned once per element: the text prefab for numeric lists, the image prefab for
    /// sprite lists. They must carry a Text or an Image component, because the GetComponent result
    /// is used without a check.
    /// </summary>
    [SerializeField] private Text _textElementPrefab;
    [SerializeField] private Image _imageElementPrefab;

    [SerializeField] private Material _grayscaleMaterial;

    [SerializeField] private Utils.UiTextLocalizerComponent _eventTypeText;
    [SerializeField] private Utils.UiTextLocalizerComponent _eventLocationText;

    /// <summary>
    /// Turned black by the first end-edit of the name field.
    /// </summary>
    [SerializeField] private Text _inputText;

    /// <summary>
    /// Set on the first end-edit and never reset, so after that a change of event type no longer
    /// overwrites the name with the default.
    /// </summary>
    private bool _editedName = false;
    
    /// <summary>
    /// Holds the placeholder text while the field is being edited, so OnNameInputFieldEndEdit can
    /// restore it.
    /// </summary>
    private string _nameInputFieldPlaceholderTextBuffer;

    /// <summary>
    /// The window closes only when TryToCreateEvent returns true; on false it stays open so the
    /// player can change the parameters.
    /// </summary>
    public void OnCreateEventButtonClick()
    {
      if (ViewModel.TryToCreateEvent())
      {
        Close();
      }
    }

    public void OnBackButtonClick()
    {
      ViewModel.ShowEventsWindow();
    }

    /// <summary>
    /// Clears both the text and the placeholder for typing, after saving the placeholder text in
    /// the buffer.
    /// </summary>
    public void OnNameInputFieldPointerClick()
    {
      _nameInputField.text = string.Empty;

      _nameInputFieldPlaceholderTextBuffer = _nameInputField.placeholder.GetComponent<Text>().text;
      _nameInputField.placeholder.GetComponent<Text>().text = string.Empty;
    }

    /// <summary>
    /// Restores the placeholder and, if the field was left empty, fills in DefaultEventName before
    /// storing the name. For example, clearing the field and leaving it stores the default name,
    /// not an empty string.
    /// </summary>
    public void OnNameInputFieldEndEdit()
    {
      _nameInputField.placeholder.GetComponent<Text>().text = _nameInputFieldPlaceholderTextBuffer;

      if (_nameInputField.text == string.Empty)
      {
        _nameInputField.text = ViewModel.DefaultEventName;
      }

      ViewModel.SelectedEventName = _nameInputField.text;
    }

    public void OnMembersTypesDropdownValueChanged()
    {
      ViewModel.SelectedEventMembersType = (EventMembersType) _membersDropdown.Value;
    }

    /// <summary>
    /// The index is checked against Capacity.Count because the capacity list is rebuilt on every
    /// location change. With 3 capacities, an index of 3 or more leaves SelectedCapacity unchanged.
    /// </summary>
    private void OnCapacityCentralElementSelectionScrollViewSelectedElementChanged(RectTransform selectedElement)
    {
      if (ViewModel.Capacity.Count <= _capacityCentralElementSelectionScrollView.IndexOfSelectedElement)
      {
        return;
      }
      
      ViewModel.SelectedCapacity = ViewModel.Capacity[_capacityCentralElementSelectionScrollView.IndexOfSelectedElement];
    }

    /// <summary>
    /// No bounds check here: the selected index must lie within Durations.
    /// </summary>
    private void OnDurationsCentralElementSelectionScrollViewSelectedElementChanged(RectTransform selectedElement)
    {
      ViewModel.SelectedDuration = ViewModel.Durations[_durationsCentralElementSelectionScrollView.IndexOfSelectedElement];
    }

    /// <summary>
    /// The selected index must lie within RequiredLevels.
    /// </summary>
    private void OnRequiredLevelsCentralElementSelectionScrollViewSelectedElementChanged(RectTransform selectedElement)
    {
      ViewModel.SelectedRequiredLevel = ViewModel.RequiredLevels[_requaredLevelCentralElementSelectionScrollView.IndexOfSelectedElement];
    }

    /// <summary>
    /// The new type is stored before the location highlights and the default name are read back
    /// from the view model.
    /// </summary>
    private void OnEventTypesCentralElementSelectionScrollViewSelectedElementChanged(RectTransform selectedElement)
    {
      ViewModel.SelectedEventType = ViewModel.AllEventTypes[_eventTypesCentralElementSelectionScrollView.IndexOfSelectedElement];

      _locationsCentralElementSelectionScrollView.HighlightAvailableElements(ViewModel.IndexesOfAvailableLocations);

      // The default name replaces the field text only while the player has not edited the name.
      if (!_editedName)
      {
        ViewModel.SelectedEventName = ViewModel.DefaultEventName;
        _nameInputField.text = ViewModel.SelectedEventName;
      }
      
      // The key is built from the type's string form, so every event type needs an "event_name_"
      // entry with that exact suffix.
      _eventTypeText.SetKey($"event_name_{ViewModel.SelectedEventType}");
    }

    /// <summary>
    /// After storing the location, this highlights compatible event types, updates the location
    /// label and rebuilds the capacity list for the new location.
    /// </summary>
    private void OnLocationsCentralElementSelectionScrollViewSelectedElementChanged(RectTransform selectedElement)
    {
      ViewModel.SelectedLocation = ViewModel.AllLocationTypes[_locationsCentralElementSelectionScrollView.IndexOfSelectedElement];

      _eventTypesCentralElementSelectionScrollView.HighlightAvailableElements(ViewModel.IndexesOfAvailableEventTypes);
      
      _eventLocationText.SetKey(ViewModel.SelectedLocationName);
      
      UpdateAvailableCapacities();
    }

    public void OnVipToggleClicked()
    {
      ViewModel.Vip = _vipToggle.IsOn;
    }

    public void OnBoostedToggleClicked()
    {
      ViewModel.Boosted = _boostedToggle.IsOn;
    }

    /// <summary>
    /// Init waits for this callback because every handler it subscribes reads ViewModel.
    /// </summary>
    protected override void OnViewModelReady()
    {
      Init();
    }

    /// <summary>
    /// Mirrors the subscriptions made in Init. RemoveAllListeners clears the runtime onEndEdit
    /// listeners, including the lambda added there.
    /// </summary>
    protected override void OnBeforeClose()
    {
      _nameInputField.onEndEdit.RemoveAllListeners();

      _vipToggle.Clicked -= OnVipToggleClicked;
      _boostedToggle.Clicked -= OnBoostedToggleClicked;
      
      ViewModel.EventCreateParametersChanged -= OnEventCreateParametersChanged;
      
      _capacityCentralElementSelectionScrollView.SelectedElementChanged -= OnCapacityCentralElementSelectionScrollViewSelectedElementChanged;
      _durationsCentralElementSelectionScrollView.SelectedElementChanged -= OnDurationsCentralElementSelectionScrollViewSelectedElementChanged;
      _requaredLevelCentralElementSelectionScrollView.SelectedElementChanged -= OnRequiredLevelsCentralElementSelectionScrollViewSelectedElementChanged;
      _eventTypesCentralElementSelectionScrollView.SelectedElementChanged -= OnEventTypesCentralElementSelectionScrollViewSelectedElementChanged;
      _locationsCentralElementSelectionScrollView.SelectedElementChanged -= OnLocationsCentralElementSelectionScrollViewSelectedElementChanged;

      ViewModel.CloseRequared -= OnCloseRequared;
    }

    private void Awake()
    {
      // The coroutine runs on this view's MonoBehaviour, so Unity stops it when this object is
      // disabled or destroyed.
      StartCoroutine(_nameInputField.CarriageCorrection());
    }

    private void OnEventCreateParametersChanged()
    {
      // Sets the current CoinsCost as the format argument of the create button label, then sets
      // the label's key.
      _createEventButtonText.OutputObjects = new object[] {ViewModel.CoinsCost};
        
      _createEventButtonText.SetKey("events_create_button_create");
    }

    private void Init()
    {
      // This runtime listener only marks the name as edited and recolours the text. Storing the
      // name is left to OnNameInputFieldEndEdit.
      _nameInputField.onEndEdit.AddListener(_ =>
      {
        _editedName = true;
        _inputText.color = Color.black;
      });
      
      // Keys are added in EventMembersTypes order, so dropdown option i is that list's i-th entry.
      List<string> eventMemberTypesLocalizationKeys = new List<string>();

      ViewModel.EventMembersTypes.ForEach(delegate(EventMembersType x)
      {
        eventMemberTypesLocalizationKeys.Add(x.GetLocalizationKey());
      });

      _membersDropdown.LocalizationKeys = eventMemberTypesLocalizationKeys;
      
      _vipToggle.Clicked += OnVipToggleClicked;
      _boostedToggle.Clicked += OnBoostedToggleClicked;

      ViewModel.EventCreateParametersChanged += OnEventCreateParametersChanged;

      _capacityCentralElementSelectionScrollView.SelectedElementChanged += OnCapacityCentralElementSelectionScrollViewSelectedElementChanged;
      _durationsCentralElementSelectionScrollView.SelectedElementChanged += OnDurationsCentralElementSelectionScrollViewSelectedElementChanged;
      _requaredLevelCentralElementSelectionScrollView.SelectedElementChanged += OnRequiredLevelsCentralElementSelectionScrollViewSelectedElementChanged;
      _eventTypesCentralElementSelectionScrollView.SelectedElementChanged += OnEventTypesCentralElementSelectionScrollViewSelectedElementChanged;
      _locationsCentralElementSelectionScrollView.SelectedElementChanged += OnLocationsCentralElementSelectionScrollViewSelectedElementChanged;

      ViewModel.CloseRequared += OnCloseRequared;

      // All handlers are subscribed before the scroll views are filled, so any selection event
      // raised while filling reaches the view model.
      UpdateAvailableCapacities();
      UpdateAvailableDurations();
      UpdateAvailableRequiredLevels();
      UpdateAvailableEventTypes();
      UpdateAvailableLocations();
    }

    private void UpdateAvailableEventTypes(bool withoutSelection = false)
    {
      // Maps each event type's sprite to whether that type is currently available. ToDictionary
      // throws ArgumentException if two event types share a sprite.
      var spritesWithFlagsForElements = ViewModel.AllEventTypes
        .ConvertAll(eventType => new KeyValuePair<Sprite, bool>(ViewModel.GetSpriteForEventType(eventType),
          ViewModel.AvailableEventTypes.Contains(eventType))).ToDictionary(x => x.Key, x => x.Value);
      
      InitializeCentralElementSelectionScrollView(_eventTypesCentralElementSelectionScrollView, spritesWithFlagsForElements, _imageElementPrefab, withoutSelection);
    }

    private void UpdateAvailableLocations(bool withoutSelection = false)
    {
      // Same mapping for locations, keyed by each location's sprite; a sprite shared by two
      // locations makes ToDictionary throw.
      var spritesWithFlagsForElements = ViewModel.AllLocationTypes
        .ConvertAll(locationTypeName => new KeyValuePair<Sprite, bool>(ViewModel.GetSpriteForLocatioTypeName(locationTypeName),
          ViewModel.AvailableLocationTypes.Contains(locationTypeName))).ToDictionary(x => x.Key, x => x.Value);

      InitializeCentralElementSelectionScrollView(_locationsCentralElementSelectionScrollView, spritesWithFlagsForElements, _imageElementPrefab, withoutSelection);
    }

    /// <summary>
    /// Called from Init and on every location change, rebuilding the capacity elements from the
    /// current Capacity list.
    /// </summary>
    private void UpdateAvailableCapacities()
    {
      var capacitiesStringValues = ViewModel.Capacity.ConvertAll(capacity => capacity.ToString());

      InitializeCentralElementSelectionScrollView(_capacityCentralElementSelectionScrollView, capacitiesStringValues, _textElementPrefab);
    }

    private void UpdateAvailableDurations()
    {
      // Durations are shown as whole minutes, truncated: 2 hours gives "120", and 90 minutes 30
      // seconds gives "90".
      var durationsStringValues =
        ViewModel.Durations.ConvertAll(duration => ((int) duration.TotalMinutes).ToString());

      InitializeCentralElementSelectionScrollView(_durationsCentralElementSelectionScrollView, durationsStringValues, _textElementPrefab);
    }

    private void UpdateAvailableRequiredLevels()
    {
      var requiredLevelsStringValues = ViewModel.RequiredLevels.ConvertAll(requiredLevel => requiredLevel.ToString());

      InitializeCentralElementSelectionScrollView(_requaredLevelCentralElementSelectionScrollView, requiredLevelsStringValues, _textElementPrefab);
    }

    /// <summary>
    /// Creates one clone per value and passes their RectTransforms in list order. The selection
    /// handlers rely on this order, because they use the scroll view index directly as an index
    /// into the view model's list.
    /// </summary>
    private void InitializeCentralElementSelectionScrollView(CentralElementSelectionScrollView centralElementSelectionScrollView, List<string> values, MonoBehaviour prefab, bool withoutSelection = false)
    {
      List<RectTransform> rectTransforms = new List<RectTransform>();

      foreach (var value in values)
      {
        var go = Instantiate(prefab);
        
        go.gameObject.GetComponent<Text>().text = value;
      
        rectTransforms.Add(go.gameObject.GetComponent<RectTransform>());
      }
      
      centralElementSelectionScrollView.SetValues(rectTransforms, withoutSelection);
    }
    
    /// <summary>
    /// Sprite variant: each clone's Image shows the key sprite, and the bool tells the scroll view
    /// whether that element is available.
    /// </summary>
    private void InitializeCentralElementSelectionScrollView(CentralElementSelectionScrollView centralElementSelectionScrollView, Dictionary<Sprite, bool> valuesSelectable, MonoBehaviour prefab, bool withoutSelection = false)
    {
      Dictionary<RectTransform, bool> rectTransforms = new Dictionary<RectTransform, bool>();

      foreach (var value in valuesSelectable)
      {
        var go = Instantiate(prefab);
        
        go.gameObject.GetComponent<Image>().sprite = value.Key;
      
        rectTransforms.Add(go.gameObject.GetComponent<RectTransform>(), value.Value);
      }
      
      centralElementSelectionScrollView.SetValues(rectTransforms, withoutSelection);
    }

    /// <summary>
    /// Closes the window when the view model raises CloseRequared.
    /// </summary>
    private void OnCloseRequared()
    {
      Close();
    }
  }
}
