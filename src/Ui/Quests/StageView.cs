using System;
using System.Collections.Generic;
using System.Linq;
using Services;
using Services.Location;
using Services.Localization;
using Services.Quests;
using UnityEngine;
using UnityEngine.UI;
using Ui.Department;
using Ui.Utils;
using Zenject;
using SocketEventsData = Services.Quests.SocketEventsData;

namespace Ui.Quests
{
  /// <summary>
  /// Компонент вью задания.
  /// </summary>
  public class StageView : MonoBehaviour
  {
    /// <summary>
    /// Статус задания для выбора.
    /// </summary>
    [Serializable]
    public class StateColor
    {
      /// <summary>
      /// Конкретный выбираемый статус.
      /// </summary>
      public SocketEventsData.Status Status;
      /// <summary>
      /// Спрайт заголовка при этом статусе.
      /// </summary>
      public Sprite Sprite;
      
      
      /// <summary>
      /// Конструктор класса <see cref="StateColor"/>
      /// </summary>
      public StateColor()
      {
      }
    }
    
    /// <summary>
    /// Список статусов для выбора.
    /// </summary>
    [SerializeField]
    private List<StateColor> _stateColors;
    
    /// <summary>
    /// Компонент кнопки максимизации задания.
    /// </summary>
    [SerializeField]
    private GameObject _maximizeButton;
    /// <summary>
    /// Компонент полного просмотра.
    /// </summary>
    [SerializeField]
    private GameObject _fullView;
    /// <summary>
    /// Компонент изображения заголовка.
    /// </summary>
    [SerializeField]
    private Image _headerImage;
    /// <summary>
    /// Компонент локализации основного текста.
    /// </summary>
    [SerializeField]
    private UiTextLocalizerComponent _mainText;
    /// <summary>
    /// Компонент локализации текста кнопки пропуска.
    /// </summary>
    [SerializeField]
    private UiTextLocalizerComponent _skipButtonText;
    /// <summary>
    /// Кнопка проппуска задания.
    /// </summary>
    [SerializeField]
    private GameObject _skipButton;

    /// <summary>
    /// Компонент кнопки перехода к локации задания.
    /// </summary>
    [SerializeField]
    private GameObject _gotoButton;

    /// <summary>
    /// Компонент вью текста со значением счетчика.
    /// </summary>
    [SerializeField]
    private Text _counterText;
    
    /// <summary>
    /// Компонент изображения маркера пройденного задания.
    /// </summary>
    [SerializeField]
    private Image _completeMarkImage;
    
    /// <summary>
    /// Компонент активности кнопки.
    /// </summary>
    [SerializeField]
    private ActiveInactiveButtonComponent _activeInactiveButtonComponent;
    
    /// <summary>
    /// Компонент вью таймбара.
    /// </summary>
    [SerializeField]
    private TimeBarView _timeBarView;
    
    /// <summary>
    /// Ссылка на изображения доп задания.
    /// </summary>
    [SerializeField]
    private GameObject _optionalRibbon;

    /// <summary>
    /// Цвет текста счетчика для активного задания.
    /// </summary>
    [SerializeField]
    private Color _activeStateHeaderTextColor;
    
    /// <summary>
    /// Цвет текста счетчика для неактивного задания.
    /// </summary>
    [SerializeField]
    private Color _inactiveStateHeaderTextColor;
    
    /// <summary>
    /// Плашка "нажмите, чтобы открыть".
    /// </summary>
    [SerializeField]
    private GameObject _maximizeHint;
    
    /// <summary>
    /// Сервис локализации.
    /// </summary>
    [Inject]
    private ILocalizationService _localizationService;
    
    /// <summary>
    /// Сервис локаций.
    /// </summary>
    [Inject]
    private LocationService _locationService;
    
    /// <summary>
    /// Флаг максимизации.
    /// </summary>
    private bool _maximized;

    /// <summary>
    /// Задание.
    /// </summary>
    private Stage _stage;
    
    /// <summary>
    /// Состояние максимизации задания.
    /// </summary>
    public bool Maximized
    {
      // Setting this toggles the full view against the maximize button and hint; the getter only
      // reports the stored flag.
      get
      {
        return _maximized;
      }
      set
      {
        _maximized = value;
        _fullView.SetActive(_maximized);
        _maximizeButton.SetActive(!_maximized);
        _maximizeHint.SetActive(!_maximized);
      }
    }

    /// <summary>
    /// Инъекция данных текущего стадио задания и их отображения.
    /// </summary>
    [Inject]
    public void SetStage(Stage stage)
    {
      // Rebinding unsubscribes from the previous stage so only one stage drives this view.
      if (_stage != null)
      {
        _stage.DataChanged -= Redraw;
      }

      _stage = stage;
      _stage.DataChanged += Redraw;
     
      // Draws at once because DataChanged only reports later changes; the argument is unused.
      Redraw(null);
    }

    /// <summary>
    /// Обновляет данные задания.
    /// </summary>
    /// <param name="a">заглушка.</param>
    private void Redraw(Stage a)
    {
      // Every data change collapses the view back to its minimized state.
      Maximized = false;
      // The hint is shown only for active stages that can be skipped or have a location to go to,
      // which matches the condition Maximize checks.
      _maximizeHint.SetActive(_stage.StageData.Status == SocketEventsData.Status.Active && (_stage.Skipable || _stage.LocationTarget != null));
      _optionalRibbon.SetActive(_stage.StageData.Def.Optional);
      _mainText.OutputObjects = new object[] { _stage.StageData.Def.MaxCounterValue };
      _mainText.SetKey(_stage.StageData.Def.Description);
      _skipButton.SetActive(_stage.Skipable);
      _skipButtonText.OutputObjects = new object[] { _stage.StageData.SkipPrice };
      // The skip text is driven by OutputObjects with the price, so an empty string is passed
      // rather than a key.
      _skipButtonText.SetText(string.Empty);
      _counterText.text = $"{_stage.StageData.Counter}/{_stage.StageData.Def.MaxCounterValue}";
      // The counter text needs a Shadow component on the same object; it is enabled only for
      // stages that are not active.
      _counterText.GetComponent<Shadow>().enabled = _stage.StageData.Status != SocketEventsData.Status.Active;
      _counterText.color = _stage.StageData.Status == SocketEventsData.Status.Active ? _activeStateHeaderTextColor : _inactiveStateHeaderTextColor;
      _completeMarkImage.gameObject.SetActive(_stage.StageData.Status == SocketEventsData.Status.Success);
      _activeInactiveButtonComponent.Active = _stage.Skipable;
      // First throws if _stateColors has no entry for the current status, so every possible status
      // needs a sprite assigned.
      _headerImage.sprite = _stateColors.First(it => it.Status == _stage.StageData.Status).Sprite;
   
      if (_stage.LocationTarget != null)
      {
        _gotoButton.SetActive(true);
      }
      else
      {
        _gotoButton.SetActive(false);
      }

      if (_stage.StageData.Def.Duration != null)
      {
        _timeBarView.gameObject.SetActive(true);
        // A stage with a duration but no start time shows the bar with whatever model it had
        // before.
        if (_stage.StageData.StartTime != null)
        {
          _timeBarView.SetViewModel(new TimeBarViewModel(_stage.StageData.StartTime.Value, _stage.StageData.Def.Duration.Value, false, false));
        }
      }   
      else          
      {   
        _timeBarView.gameObject.SetActive(false);
      }
    }
    
    /// <summary>
    /// Срабатывает по клику кнопки максимизации задания.
    /// </summary>
    public void Maximize()
    {
      // Stages that are not active, or that have neither a skip option nor a location target,
      // cannot be expanded.
      if (_stage.StageData.Status != SocketEventsData.Status.Active || _stage.Skipable == false && _stage.LocationTarget == null)
      {
        return;
      }
      
      Maximized = !Maximized;
    }

    /// <summary>
    /// Срабатывает по клику кнопки пропуска задания.
    /// </summary>
    public void Skip()
    {
      _stage.Skip();
    }

    /// <summary>
    /// Срабатывает по клику кнопки перехода к локации задания.
    /// </summary>
    public void GoTo()
    {   
      _locationService.SwitchLocation(_stage.LocationTarget, false);
    }    

    /// <summary>
    /// Срабатывает по разрушению.
    /// </summary>
    private void OnDestroy()
    {
      // Assumes SetStage ran before destruction; a view destroyed without a stage would throw
      // here.
      _stage.DataChanged -= Redraw;
    }

    /// <summary>
    /// Фабрика для создания экземпляров класса <see cref="StageView"/>
    /// </summary>
    public class Factory : PlaceholderFactory<Stage, StageView>
    {
    }
  }
}
